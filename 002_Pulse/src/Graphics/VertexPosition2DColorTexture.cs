/*
 * Two packed vertex layouts for 2D drawing, each paired with a static VertexDescription that tells
 * the device where each field sits. The stride and offsets must stay in step with the struct
 * fields, or the device reads shifted data.
 */
using System.Runtime.InteropServices;

namespace Pulse.Graphics
{
    /// <summary>
    /// Vertex of 20 bytes: position, byte colour and texture coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPosition2DColorTexture
    {
        public Vector2D Position;
        public Color Color;
        public Vector2D TextureCoordinates;

        /// <summary>
        /// With Pack = 1 there is no padding, so the offsets are running sums of field sizes:
        /// position at 0, colour at 8, coordinates at 12 after a 4-byte Color, stride 20.
        /// </summary>
        public static readonly VertexDescription Description = new VertexDescription(20,
            new VertexElement(VertexUsage.Position, VertexFormat.Vector2D, 0),
            new VertexElement(VertexUsage.Color, VertexFormat.Color, 8),
            new VertexElement(VertexUsage.TextureCoordinate, VertexFormat.Vector2D, 12));
    }

    /// <summary>
    /// Vertex of 32 bytes: position, float colour and texture coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPosition2DColorFTexture
    {
        public Vector2D Position;
        public ColorF Color;
        public Vector2D TextureCoordinates;

        /// <summary>
        /// Same pattern with a 16-byte ColorF: coordinates at 8 + 16 = 24, stride 32.
        /// </summary>
        public static readonly VertexDescription Description = new VertexDescription(32,
            new VertexElement(VertexUsage.Position, VertexFormat.Vector2D, 0),
            new VertexElement(VertexUsage.Color, VertexFormat.ColorF, 8),
            new VertexElement(VertexUsage.TextureCoordinate, VertexFormat.Vector2D, 24));
    }
}
