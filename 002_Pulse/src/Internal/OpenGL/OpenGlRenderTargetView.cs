#region

using Pulse.Graphics;

#endregion

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// Specialized view that performs the necessary flips to ensure 
    /// textures are appropriately flipped for use in materials.
    /// </summary>
    public class OpenGlRenderTargetView : OpenGlAbstractTargetView
    {
        public OpenGlRenderTargetView(int frameBufferId, int width, int height)
            : base(frameBufferId, width, height)
        {
        }

        public override Rectangle ConvertScissor(Rectangle scissor)
        {
            return scissor;
        }

        public override Rectangle ConvertViewPort(ViewPort viewport)
        {
            // Unlike the screen view, the origin is not flipped here; the negative VerticalScale
            // handles orientation instead.
            return new Rectangle(viewport.Left, viewport.Top, viewport.Width, viewport.Height);
        }

        public override float VerticalScale
        {
            // Inverting the vertical scale makes rendered textures appear upright when materials
            // use them.
            get { return -1.0f; }
        }
    }
}
