/*
 * Primitive topologies for drawing, plus a final Undefined value.
 */
namespace Pulse.Graphics
{
    public enum PrimitiveType
    {
        TriangleList,
        TriangleStrip,
        LineList,
        LineStrip,
        Undefined
    }
}
