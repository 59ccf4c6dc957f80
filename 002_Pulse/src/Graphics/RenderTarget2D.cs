/*
 * Abstract render-target texture that adds nothing to Texture2D and passes format, size and the
 * premultiplied-alpha flag through unchanged.
 */
namespace Pulse.Graphics
{
    public abstract class RenderTarget2D : Texture2D
    {
        protected RenderTarget2D(IGraphicsDevice device, SurfaceFormat format, int width, int height, bool premultipliedAlpha) : base(device, format, width, height, premultipliedAlpha)
        {
        }
    }
}
