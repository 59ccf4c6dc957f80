/*
 * Vertex with a 2D position and 2D texture coordinates.
 */
namespace Pulse.Graphics
{
    public struct MeshVertex
    {
        public Vector2D Position;

        public Vector2D TextureCoordinates;
    }
}
