/*
 * Draws a NinePatchFrame stretched to Size as nine quads. The four corners keep their source size,
 * the edge pieces stretch along one axis and the centre stretches along both. When the corners are
 * wider or taller than the space left, they are scaled down together and the middle row or column
 * gets zero size. Every quad starts from the same position, and each piece is moved into place by
 * lowering the origin that is passed to QuadHelper.AddQuad.
 */
using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    public class NinePatchRenderer: AbstractSpriteRenderer
    {
        public NinePatchRenderer() : base() { }

        public override void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            if (SpriteFrameSheet != null)
            {
                // The frame at index Frame has to be a NinePatchFrame; the cast throws for any
                // other frame type.
                NinePatchFrame f = (NinePatchFrame)SpriteFrameSheet.FrameArray[Frame];

                // An alignment that matches no case here leaves the origin the caller passed in.
                switch (VerticalAlignment)
                {
                    case VAlignment.Top:
                        origin.Y = 0;
                        break;
                    case VAlignment.Center:
                        // The shift halves with integer rounding down, so a height of 15 gives an
                        // origin of 7.
                        origin.Y = Size.Height >> 1;
                        break;
                    case VAlignment.Bottom:
                        origin.Y = Size.Height;
                        break;
                    default:
                        break;
                }
                switch (HorizontalAlignment)
                {
                    case HAlignment.Left:
                        origin.X = 0;
                        break;
                    case HAlignment.Center:
                        origin.X =  Size.Width >> 1;
                        break;
                    case HAlignment.Right:
                        origin.X = Size.Width;
                        break;
                    default:
                        break;
                }

                // The space left for the patch is Size less the frame's extra width over its
                // source: Size.Width 100, Width 40 and SourceWidth 36 give 96. Nothing is drawn
                // when it is zero or less.
                int width = Size.Width - (f.Width - f.SourceWidth);
                if (width <= 0)
                {
                    return;
                }

                int height = Size.Height - (f.Height - f.SourceHeight);
                if (height <= 0)
                {
                    return;
                }

                // The frame's offset moves the whole patch by lowering the origin.
                if (f.Offset.X != 0.0f || f.Offset.Y != 0.0f)
                {
                    origin.X -= f.Offset.X;
                    origin.Y -= f.Offset.Y;
                }

                float lw = f.LeftPartWidth;
                float rw = f.RightPartWidth;
                float th = f.TopPartHeight;
                float bh = f.BottomPartHeight;

                float mw = 0.0f;
                float mh = 0.0f;

                // The int width is converted before dividing, so the scale is fractional: lw 20,
                // rw 30 and width 40 give s = 0.8, lw 16, rw 24 and mw 0.
                if (lw + rw > width)
                {
                    float s = width / (lw + rw);
                    lw *= s;
                    rw *= s;
                }
                else
                {
                    mw = width - lw - rw;
                }

                if (th + bh > height)
                {
                    float s = height / (th + bh);
                    th *= s;
                    bh *= s;
                }
                else
                {
                    mh = height - th - bh;
                }

                // Only the sizes in bounds change from quad to quad; its X and Y stay at the
                // position.
                RectangleF bounds = new RectangleF(position.X, position.Y, lw, th);
                Vector2D new_origin = origin;

                // Space is reserved for exactly the nine quads added below.
                batcher.PrepareBatch(SpriteFrameSheet.Texture, 9);

                // Top row: the left, middle and right pieces use texture columns Nu1 to Nu4 across
                // rows Nv1 to Nv2. Each next piece lowers origin.X by the widths already drawn.
                QuadHelper.AddQuad(bounds, f.Nu1, f.Nv1, f.Nu2, f.Nv2, new_origin, transform, color, batcher);
                bounds.Width = mw;
                new_origin.X = origin.X - lw;
                QuadHelper.AddQuad(bounds, f.Nu2, f.Nv1, f.Nu3, f.Nv2, new_origin, transform, color, batcher);
                bounds.Width = rw;
                new_origin.X = origin.X - lw - mw;
                QuadHelper.AddQuad(bounds, f.Nu3, f.Nv1, f.Nu4, f.Nv2, new_origin, transform, color, batcher);

                // Middle row, mh tall, with texture rows Nv2 to Nv3, moved down by the top height
                // th.
                bounds.Width = lw;
                bounds.Height = mh;
                new_origin.X = origin.X;
                new_origin.Y = origin.Y - th;
                QuadHelper.AddQuad(bounds, f.Nu1, f.Nv2, f.Nu2, f.Nv3, new_origin, transform, color, batcher);
                bounds.Width = mw;
                new_origin.X = origin.X - lw;
                QuadHelper.AddQuad(bounds, f.Nu2, f.Nv2, f.Nu3, f.Nv3, new_origin, transform, color, batcher);
                bounds.Width = rw;
                new_origin.X = origin.X - lw - mw;
                QuadHelper.AddQuad(bounds, f.Nu3, f.Nv2, f.Nu4, f.Nv3, new_origin, transform, color, batcher);

                // Bottom row, bh tall, with texture rows Nv3 to Nv4, moved down by th + mh.
                bounds.Width = lw;
                bounds.Height = bh;
                new_origin.X = origin.X;
                new_origin.Y = origin.Y - th - mh;
                QuadHelper.AddQuad(bounds, f.Nu1, f.Nv3, f.Nu2, f.Nv4, new_origin, transform, color, batcher);
                bounds.Width = mw;
                new_origin.X = origin.X - lw;
                QuadHelper.AddQuad(bounds, f.Nu2, f.Nv3, f.Nu3, f.Nv4, new_origin, transform, color, batcher);
                bounds.Width = rw;
                new_origin.X = origin.X - lw - mw;
                QuadHelper.AddQuad(bounds, f.Nu3, f.Nv3, f.Nu4, f.Nv4, new_origin, transform, color, batcher);
            }
        }
    }
}
