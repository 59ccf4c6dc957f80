using System;

namespace Pulse.Graphics
{
    /// <summary>
    /// Two-dimensional texture whose pixels can be replaced whole or in part.
    /// </summary>
    public abstract class Texture2D : Texture
    {
        protected Texture2D(IGraphicsDevice device, SurfaceFormat format, int width, int height, bool premultipliedAlpha)
            : base(device, format, width, height, premultipliedAlpha)
        {
        }

        /// <summary>
        /// Replaces all pixels of the top level; data holds Width x Height pixels in Format.
        /// </summary>
        public void SetData(IntPtr data)
        {
            SetDataInternal(data, 0);
        }

        /// <summary>
        /// Replaces a rectangle of pixels of the top level.
        /// </summary>
        public void SetSubData(IntPtr data, int xOffset, int yOffset, int width, int height)
        {
            SetSubDataInternal(data, 0, xOffset, yOffset, width, height);
        }

        protected abstract void SetDataInternal(IntPtr ptr, int level);

        protected abstract void SetSubDataInternal(IntPtr ptr, int level, int xOffset, int yOffset, int width, int height);
    }
}
