/*
 * Roles that a vertex element can serve.
 */
namespace Pulse.Graphics
{
    public enum VertexUsage
    {
        Position,
        Color,
        TextureCoordinate,
        PointSize
    }
}
