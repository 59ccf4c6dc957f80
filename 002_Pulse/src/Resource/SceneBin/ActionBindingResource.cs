/*
 * Mutable binding of a uint node index and a uint action index, named by a Name string.
 */
namespace Pulse.Resource.SceneBin
{
	public struct ActionBindingResource
	{
		public uint NodeIndex;

		public uint ActionIndex;

		public string Name;
	}
}
