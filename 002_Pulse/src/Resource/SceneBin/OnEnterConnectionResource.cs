/*
 * Mutable counterpart of OnEnterConnectionData, with the same two uint fields in the same order.
 */
namespace Pulse.Resource.SceneBin
{
	public struct OnEnterConnectionResource
	{
		public uint StateIndex;

		public uint ActionIndex;
	}
}
