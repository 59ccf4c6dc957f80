/*
 * Mutable counterpart of ParentModelBindingData, with the same two uint fields in the same order.
 */
namespace Pulse.Resource.SceneBin
{
	public struct ParentModelBindingResource
	{
		public uint ParentModelNodeIndex;

		public uint NodeIndex;
	}
}
