/*
 * Twelve bytes: the uint target renderer node index, then uint indices for output types and output
 * nodes.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TextureOutputData
	{
		public readonly uint TargetRendererNodeIndex;

		public readonly uint OutputTypeIndices;

		public readonly uint OutputNodeIndices;
	}
}
