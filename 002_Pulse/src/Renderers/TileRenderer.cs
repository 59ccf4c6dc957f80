/*
 * Covers the Size box with copies of one sprite frame. The grid starts up to one tile before the
 * box, shifted by Offset, and each cell becomes one quad cropped to the box. Its texture
 * coordinates are cropped by the same number of pixels, and all quads go into one batch.
 */
using System;
using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    /// <summary>
    /// Fills Size with copies of frame Frame laid edge to edge, the pattern shifted by Offset;
    /// tiles cut by the edges of Size are drawn in part.
    /// </summary>
    public class TileRenderer : AbstractSpriteRenderer
    {
        public Vector2D Offset;

        public override void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            if (SpriteFrameSheet == null || Size.Width <= 0 || Size.Height <= 0)
                return;
            var frame = SpriteFrameSheet.FrameArray[Frame];
            int tileWidth = frame.SourceWidth;
            int tileHeight = frame.SourceHeight;
            if (tileWidth <= 0 || tileHeight <= 0)
                return;
            // Example: Offset.X 10 with 32-wide tiles gives startX -10, so the first column is cut
            // by 10 pixels.
            float startX = -Modulo(Offset.X, tileWidth);
            float startY = -Modulo(Offset.Y, tileHeight);
            // With Size.Width 100, that is ceil(110 / 32) = 4 columns, the last spanning 86 to
            // 100.
            int columns = (int)Math.Ceiling((Size.Width - startX) / tileWidth);
            int rows = (int)Math.Ceiling((Size.Height - startY) / tileHeight);

            batcher.PrepareBatch(SpriteFrameSheet.Texture, columns * rows);
            float du = (frame.U2 - frame.U1) / tileWidth;
            float dv = (frame.V2 - frame.V1) / tileHeight;
            for (var row = 0; row < rows; row++)
            {
                float top = startY + row * tileHeight;
                float y1 = Math.Max(top, 0f);
                float y2 = Math.Min(top + tileHeight, Size.Height);
                for (var column = 0; column < columns; column++)
                {
                    float left = startX + column * tileWidth;
                    float x1 = Math.Max(left, 0f);
                    float x2 = Math.Min(left + tileWidth, Size.Width);
                    // Shifting the origin by (x1, y1) draws the quad at that point of the box
                    // under the same transform.
                    var tileOrigin = new Vector2D(origin.X - x1, origin.Y - y1);
                    QuadHelper.AddQuad(new RectangleF(position.X, position.Y, x2 - x1, y2 - y1),
                        frame.U1 + (x1 - left) * du, frame.V1 + (y1 - top) * dv,
                        frame.U1 + (x2 - left) * du, frame.V1 + (y2 - top) * dv,
                        tileOrigin, transform, color, batcher);
                }
            }
        }

        private static float Modulo(float value, int divider)
        {
            // % keeps the sign of the dividend, so a negative result is moved up into 0..divider:
            // -10 with divider 32 becomes 22.
            var result = value % divider;
            return result < 0 ? result + divider : result;
        }
    }
}
