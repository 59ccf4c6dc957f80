/*
 * Gives scene-building code its own names for the state type codes, each copied directly from a
 * StateResource constant.
 */
using Pulse.Resource.SceneBin;

namespace Pulse.Scene.BinBuilders
{
	/// <summary>
	/// State type codes of StateResource.StateType.
	/// </summary>
	public static class StateTypeNumber
	{
		public const int Exclusive = StateResource.ExclusiveState;
		public const int Parallel = StateResource.ParallelState;
		public const int Final = StateResource.FinalState;

		/// <summary>
		/// Count also comes from StateResource, so any table sized by it follows that class's
		/// count.
		/// </summary>
		public const int Count = StateResource.StateTypesCount;
	}
}
