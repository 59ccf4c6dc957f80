/*
 * Base for sprite renderers that draw one frame of a SpriteFrameSheet at a given size and
 * alignment into a quad batcher; subclasses supply the drawing.
 */
using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    public abstract class AbstractSpriteRenderer
    {
        public SpriteFrameSheet SpriteFrameSheet;
        public int Frame;

        public VAlignment VerticalAlignment;
        public HAlignment HorizontalAlignment;

        public Size Size;

        protected AbstractSpriteRenderer()
        {
        }

        /// <summary>
        /// Subclasses read Frame as an index into SpriteFrameSheet.FrameArray.
        /// </summary>
        public abstract void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher);
    }
}
