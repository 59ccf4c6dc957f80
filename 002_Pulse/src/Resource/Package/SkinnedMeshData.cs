/*
 * Eight 4-byte fields, 32 bytes; the first four match MeshData, then separate skinned-vertex and
 * bone-vertex indices take the place of MeshData's single vertex index before the position and UV
 * frame indices.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct SkinnedMeshData
	{
		public readonly uint NameIndex;

		public readonly uint TextureNameIndex;

		public readonly int PrimitiveType;

		public readonly uint IndicesIndex;

		public readonly uint SkinnedVertexIndicesIndex;

		public readonly uint BoneVertexIndicesIndex;

		public readonly uint PositionFramesIndicesIndex;

		public readonly uint UvFramesIndicesIndex;
	}
}
