using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    /// <summary>
    /// Draws frame Frame of the sheet, stretched into Size as StretchMode and StretchDirection say.
    /// The alignments put the origin at the start, centre or end of the drawn frame; a trimmed
    /// frame is drawn at its offset inside its full dimension.
    /// </summary>
    public class SpriteRenderer : AbstractSpriteRenderer
    {
        public StretchMode StretchMode;
        public StretchDirection StretchDirection;

        public override void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            if (SpriteFrameSheet == null)
                return;
            var frame = SpriteFrameSheet.FrameArray[Frame];
            var scale = StretchHelper.Scale(frame.Width, frame.Height, Size, StretchMode, StretchDirection);
            float width = frame.Width * scale.X;
            float height = frame.Height * scale.Y;
            if (HorizontalAlignment != HAlignment.None)
                origin.X = -StretchHelper.Align(width, 0, HorizontalAlignment == HAlignment.Center, HorizontalAlignment == HAlignment.Right);
            if (VerticalAlignment != VAlignment.None)
                origin.Y = -StretchHelper.Align(height, 0, VerticalAlignment == VAlignment.Center, VerticalAlignment == VAlignment.Bottom);
            origin.X -= frame.Offset.X * scale.X;
            origin.Y -= frame.Offset.Y * scale.Y;

            batcher.PrepareBatch(SpriteFrameSheet.Texture, 1);
            QuadHelper.AddQuad(new RectangleF(position.X, position.Y, frame.SourceWidth * scale.X, frame.SourceHeight * scale.Y),
                frame.U1, frame.V1, frame.U2, frame.V2, origin, transform, color, batcher);
        }
    }
}
