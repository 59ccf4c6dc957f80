using Pulse.Graphics.Batching;
using Pulse.Text;

namespace Pulse.Renderers
{
    /// <summary>
    /// Draws laid-out text in a box of Size. The text is scaled by StretchMode (Fill stretches each
    /// axis to the box, Fit keeps the aspect), limited by StretchDirection, then aligned in the box;
    /// with Clip, glyphs that end past the box's width are not drawn. RightToLeft lays glyphs from
    /// the right edge of the line. An empty Size means no box: no scaling, alignment or clipping.
    /// </summary>
    public class TextRenderer
    {
        public bool Clip;
        public Direction Direction;
        public StretchMode StretchMode;
        public StretchDirection StretchDirection;
        public VAlignment VerticalAlignment;
        public HAlignment HorizontalAlignment;
        public Size Size;

        public void Draw(TextLineRenderParameters line, Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            Draw(new TextBlockRenderParameters { Lines = new[] { line }, Bounds = line.Bounds }, position, origin, transform, color, batcher);
        }

        public void Draw(TextBlockRenderParameters block, Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            if (block.Lines == null || block.Bounds.Width <= 0 || block.Bounds.Height <= 0)
                return;
            bool boxed = Size.Width > 0 && Size.Height > 0;

            var scale = boxed ? StretchHelper.Scale(block.Bounds.Width, block.Bounds.Height, Size, StretchMode, StretchDirection) : Vector2D.One;
            float scaleX = scale.X, scaleY = scale.Y;

            float y = 0f;
            if (boxed)
                y = StretchHelper.Align(block.Bounds.Height * scaleY, Size.Height, VerticalAlignment == VAlignment.Center, VerticalAlignment == VAlignment.Bottom);

            for (var l = 0; l < block.Lines.Length; l++)
            {
                var line = block.Lines[l];
                if (line.Glyphs != null && line.Glyphs.Length > 0)
                {
                    float lineWidth = line.Bounds.Width * scaleX;
                    float x = boxed ? StretchHelper.Align(lineWidth, Size.Width, HorizontalAlignment == HAlignment.Center, HorizontalAlignment == HAlignment.Right) : 0f;
                    batcher.PrepareBatch(line.Texture, line.Glyphs.Length);
                    float pen = Direction == Direction.RightToLeft ? x + lineWidth : x;
                    for (var i = 0; i < line.Glyphs.Length; i++)
                    {
                        var glyph = line.Glyphs[i].Glyph;
                        float advance = line.Glyphs[i].Advance * scaleX;
                        if (Direction == Direction.RightToLeft)
                            pen -= advance;
                        var source = glyph.SourceRectangle;
                        float left = pen + glyph.Offset.X * scaleX;
                        if (Direction == Direction.LeftToRight)
                            pen += advance;
                        if (Clip && boxed && left + source.Width * scaleX > Size.Width)
                            continue;
                        var bounds = new RectangleF(position.X, position.Y, source.Width * scaleX, source.Height * scaleY);
                        var glyphOrigin = new Vector2D(origin.X - left, origin.Y - y - glyph.Offset.Y * scaleY);
                        TextureHelper.AddTexture(line.Texture, bounds, source, glyphOrigin, transform, color, batcher);
                    }
                }
                y += (line.LineAdvance + block.VerticalJustify) * scaleY;
            }
        }
    }
}
