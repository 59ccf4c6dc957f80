/*
 * Eight-byte sequential record pairing a uint state index with a uint node index.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct GpuStateBindingData
	{
		public readonly uint StateIndex;

		public readonly uint NodeIndex;
	}
}
