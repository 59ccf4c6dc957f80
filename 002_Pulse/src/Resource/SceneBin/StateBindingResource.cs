/*
 * Mutable binding with the same node-then-state field order as StateBindingData.
 */
namespace Pulse.Resource.SceneBin
{
	public struct StateBindingResource
	{
		public uint NodeIndex;

		public uint StateIndex;
	}
}
