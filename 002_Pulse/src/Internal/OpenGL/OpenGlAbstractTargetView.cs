/*
 * Describes a drawable surface by framebuffer id and pixel size. Subclasses convert scissor and
 * viewport rectangles for that surface and give the vertical scale the device passes to the
 * program's projection.
 */
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL
{
    public abstract class OpenGlAbstractTargetView
    {
        public readonly int FrameBufferId;

        public readonly int Width;
        public readonly int Height;

        protected OpenGlAbstractTargetView(int frameBufferId, int width, int height)
        {
            FrameBufferId = frameBufferId;

            Width = width;
            Height = height;
        }

        public abstract Rectangle ConvertScissor(Rectangle scissor);
        public abstract Rectangle ConvertViewPort(ViewPort viewport);

        public abstract float VerticalScale { get; }
    }
}
