/*
 * Eight bytes: node index first, state index second, the reverse of GpuStateBindingData's order.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct StateBindingData
	{
		public readonly uint NodeIndex;

		public readonly uint StateIndex;
	}
}
