/*
 * Fixed 4-byte-packed record for a glyph map: six 4-byte fields in declaration order, 24 bytes,
 * with signed line metrics between uint index fields.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct GlyphMapData
	{
		public readonly uint NameIndex;

		public readonly int LineHeight;

		public readonly int BaseLine;

		public readonly uint TextureNameIndex;

		public readonly uint GlyphsIndicesIndex;

		public readonly uint KerningsIndicesIndex;
	}
}
