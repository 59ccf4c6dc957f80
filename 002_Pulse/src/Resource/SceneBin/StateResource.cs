/*
 * State kinds 0 to 2, with StateTypesCount 3 being one past FinalState; Children is an int array.
 */
namespace Pulse.Resource.SceneBin
{
	public struct StateResource
	{
		public const int ExclusiveState = 0;

		public const int ParallelState = 1;

		public const int FinalState = 2;

		public const int StateTypesCount = 3;

		public int StateType;

		public string Id;

		public int[] Children;
	}
}
