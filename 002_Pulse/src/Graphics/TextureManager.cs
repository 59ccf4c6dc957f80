using System;
using System.Runtime.InteropServices;

namespace Pulse.Graphics
{
    /// <summary>
    /// Plain textures of one colour, one per description, e.g. a 1x1 texture for drawing areas.
    /// </summary>
    public class TextureManager : AbstractContentManager<Texture2D, TextureDescription>
    {
        public TextureManager(IThreadEnvironment environment, IGraphicsDevice device)
            : base(environment, device)
        {
        }

        /// <summary>
        /// Fills an Rgba8888 texture with the colour, its channels scaled by alpha when Premultiplied.
        /// </summary>
        protected override Texture2D CreateResource(TextureDescription description)
        {
            var color = description.Color;
            if (description.Premultiplied)
            {
                color.R = (byte)(color.R * color.A / 255);
                color.G = (byte)(color.G * color.A / 255);
                color.B = (byte)(color.B * color.A / 255);
            }
            var count = description.Size.Width * description.Size.Height;
            var pixels = new byte[count * 4];
            for (var i = 0; i < count; i++)
            {
                pixels[i * 4] = color.R;
                pixels[i * 4 + 1] = color.G;
                pixels[i * 4 + 2] = color.B;
                pixels[i * 4 + 3] = color.A;
            }
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                return Device.CreateTexture<Texture2D>(SurfaceFormat.Rgba8888, description.Size.Width, description.Size.Height,
                    description.Premultiplied, handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
