/*
 * Raw index and vertex pointers with a base vertex, as returned by IPrimitiveBatcher.AllocBuffer.
 */
namespace Pulse.Graphics.Batching
{
    public struct PrimitiveBuffer
    {
        public int BaseVertex;
        public System.IntPtr Indices;
        public System.IntPtr Vertices;
    }
}
