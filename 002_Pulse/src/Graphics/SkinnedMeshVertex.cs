/*
 * Skinned vertex: a count of bone vertices plus texture coordinates, packed to four bytes.
 */
using System.Runtime.InteropServices;

namespace Pulse.Graphics
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SkinnedMeshVertex
    {
        public int BoneVertexCount;

        public Vector2D TextureCoordinates;
    }
}
