namespace Pulse.Graphics
{
    /// <summary>
    /// Device texture of a fixed size and pixel format.
    /// </summary>
    public abstract class Texture : GraphicsResource
    {
        public readonly SurfaceFormat Format;
        public readonly int Width;
        public readonly int Height;
        public readonly bool PremultipliedAlpha;

        /// <summary>
        /// 1 / Width and 1 / Height, for turning pixels into texture coordinates.
        /// </summary>
        public readonly float InverseWidth;
        public readonly float InverseHeight;

        protected Texture(IGraphicsDevice device, SurfaceFormat format, int width, int height, bool premultipliedAlpha)
            : base(device)
        {
            Format = format;
            Width = width;
            Height = height;
            PremultipliedAlpha = premultipliedAlpha;
            InverseWidth = 1f / width;
            InverseHeight = 1f / height;
        }

        /// <summary>
        /// Bytes taken by a surface of the format. The PVRTC formats take 2 or 4 bits a pixel in
        /// blocks of 8x4 or 4x4 pixels, with at least 2x2 blocks.
        /// </summary>
        public static int SurfaceSize(SurfaceFormat format, int width, int height)
        {
            switch (format)
            {
                case SurfaceFormat.Rgba8888:
                case SurfaceFormat.Bgra8888:
                    return width * height * 4;
                case SurfaceFormat.Rgb888:
                    return width * height * 3;
                case SurfaceFormat.Rgb565:
                case SurfaceFormat.Rgba4444:
                case SurfaceFormat.Argb4444:
                case SurfaceFormat.Rgba5551:
                case SurfaceFormat.Argb1555:
                case SurfaceFormat.LuminanceAlpha:
                    return width * height * 2;
                case SurfaceFormat.RgbPvrtc2:
                case SurfaceFormat.RgbaPvrtc2:
                    return System.Math.Max(width / 8, 2) * System.Math.Max(height / 4, 2) * 8;
                case SurfaceFormat.RgbPvrtc4:
                case SurfaceFormat.RgbaPvrtc4:
                    return System.Math.Max(width / 4, 2) * System.Math.Max(height / 4, 2) * 8;
                default:
                    return width * height;
            }
        }
    }
}
