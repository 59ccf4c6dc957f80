/*
 * Twelve bytes of uint indices for the name, the texture name and the frames.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct SpriteSheetData
	{
		public readonly uint NameIndex;

		public readonly uint TextureNameIndex;

		public readonly uint FramesIndicesIndex;
	}
}
