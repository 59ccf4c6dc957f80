/*
 * Mutable counterpart of GpuStateBindingData, with the same two uint fields in the same order.
 */
namespace Pulse.Resource.SceneBin
{
	public struct GpuStateBindingResource
	{
		public uint StateIndex;

		public uint NodeIndex;
	}
}
