/*
 * A method's name string with its parameter types as an int array.
 */
namespace Pulse.Resource.SceneBin
{
	public struct MethodTypeResource
	{
		public string Name;

		public int[] ParameterTypes;
	}
}
