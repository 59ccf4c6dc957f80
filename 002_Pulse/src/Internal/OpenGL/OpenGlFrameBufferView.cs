/*
 * Flips the vertical origin of scissor and viewport rectangles for a frame buffer of the given
 * height and keeps a vertical scale of 1.
 */
#region

using Pulse.Graphics;

#endregion

namespace Pulse.Internal.OpenGL
{
    public class OpenGlFrameBufferView : OpenGlAbstractTargetView
    {
        public OpenGlFrameBufferView(int frameBufferId, int width, int height)
            : base(frameBufferId, width, height)
        {
        }

        public override Rectangle ConvertScissor(Rectangle scissor)
        {
            // Measures the bottom edge up from the bottom: with Height 600, Top 100 and rectangle
            // height 50, y becomes 450.
            return new Rectangle(scissor.Left, Height - scissor.Top - scissor.Height,
                                 scissor.Width, scissor.Height);
        }

        public override Rectangle ConvertViewPort(ViewPort viewport)
        {
            return new Rectangle(viewport.Left, Height - viewport.Top - viewport.Height,
                                 viewport.Width, viewport.Height);
        }

        public override float VerticalScale
        {
            get { return 1.0f; }
        }
    }
}
