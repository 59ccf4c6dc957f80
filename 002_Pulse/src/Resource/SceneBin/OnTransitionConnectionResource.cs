/*
 * Mutable counterpart of OnTransitionConnectionData, with the same two uint fields in the same
 * order.
 */
namespace Pulse.Resource.SceneBin
{
	public struct OnTransitionConnectionResource
	{
		public uint TransitionIndex;

		public uint ActionIndex;
	}
}
