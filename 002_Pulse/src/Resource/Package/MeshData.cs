/*
 * Seven 4-byte fields, 28 bytes in order, with a signed PrimitiveType among uint fields; the first
 * four fields match SkinnedMeshData's in type and order.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct MeshData
	{
		public readonly uint NameIndex;

		public readonly uint TextureNameIndex;

		public readonly int PrimitiveType;

		public readonly uint IndicesIndex;

		public readonly uint VertexIndicesIndex;

		public readonly uint PositionFramesIndicesIndex;

		public readonly uint UvFramesIndicesIndex;
	}
}
