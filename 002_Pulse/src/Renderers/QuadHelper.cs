using System;
using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    /// <summary>
    /// Writes quads into a quad batcher whose batch is already prepared. A point p of a quad drawn
    /// at position goes to position + transform * (p - origin). The four vertices run top-left,
    /// bottom-left, bottom-right, top-right.
    /// </summary>
    public static class QuadHelper
    {
        /// <summary>
        /// One quad of the bounds' size at the bounds' position, textured from (u1, v1) to (u2, v2).
        /// </summary>
        public static unsafe void AddQuad(RectangleF bounds, float u1, float v1, float u2, float v2, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            var vertex = (VertexPosition2DColorTexture*)batcher.AllocBuffer(1);
            SetVertex(vertex, bounds.X, bounds.Y, 0f, 0f, u1, v1, ref origin, ref transform, color);
            SetVertex(vertex + 1, bounds.X, bounds.Y, 0f, bounds.Height, u1, v2, ref origin, ref transform, color);
            SetVertex(vertex + 2, bounds.X, bounds.Y, bounds.Width, bounds.Height, u2, v2, ref origin, ref transform, color);
            SetVertex(vertex + 3, bounds.X, bounds.Y, bounds.Width, 0f, u2, v1, ref origin, ref transform, color);
        }

        /// <summary>
        /// Ready-made quads (four vertices each), moved to the position and tinted by the colour.
        /// </summary>
        public static unsafe void AddQuads(Vector2D position, VertexPosition2DColorTexture[] vertices, int quadCount, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            var vertex = (VertexPosition2DColorTexture*)batcher.AllocBuffer(quadCount);
            for (var i = 0; i < quadCount * 4; i++, vertex++)
            {
                var source = vertices[i];
                SetVertex(vertex, position.X, position.Y, source.Position.X, source.Position.Y, source.TextureCoordinates.X, source.TextureCoordinates.Y, ref origin, ref transform, color);
                Color.Multiply(ref source.Color, ref color, out vertex->Color);
            }
        }

        private static unsafe void SetVertex(VertexPosition2DColorTexture* vertex, float x, float y, float localX, float localY, float u, float v, ref Vector2D origin, ref Matrix2D transform, Color color)
        {
            var local = new Vector2D(localX - origin.X, localY - origin.Y);
            Matrix2D.Multiply(ref transform, ref local, out local);
            vertex->Position.X = x + local.X;
            vertex->Position.Y = y + local.Y;
            vertex->TextureCoordinates.X = u;
            vertex->TextureCoordinates.Y = v;
            vertex->Color = color;
        }
    }

    /// <summary>
    /// Draws a texture, or a part of it, as one quad.
    /// </summary>
    public static class TextureHelper
    {
        /// <summary>
        /// An empty source rectangle takes the whole texture.
        /// </summary>
        public static void AddTexture(Texture2D texture, RectangleF bounds, Rectangle source, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            if (source.IsEmpty)
            {
                QuadHelper.AddQuad(bounds, 0f, 0f, 1f, 1f, origin, transform, color, batcher);
                return;
            }
            QuadHelper.AddQuad(bounds,
                source.X * texture.InverseWidth, source.Y * texture.InverseHeight,
                (source.X + source.Width) * texture.InverseWidth, (source.Y + source.Height) * texture.InverseHeight,
                origin, transform, color, batcher);
        }
    }
}
