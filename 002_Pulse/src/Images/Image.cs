using System;
using System.IO;
using Pulse.Graphics;

namespace Pulse.Images
{
    /// <summary>
    /// Decoded picture in memory: its size, pixel format and the pointer to its pixels, valid until
    /// the image is disposed.
    /// </summary>
    public abstract class Image : Disposable
    {
        public abstract bool PremultipliedAlpha { get; }

        public abstract SurfaceFormat GetFormat();

        public abstract int GetWidth();

        public abstract int GetHeight();

        public abstract IntPtr GetData();

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The sniffers read the signature at the stream's position and put the position back.
        /// </summary>
        public static bool JpegCompatible(Stream stream)
        {
            return StartsWith(stream, 0xFF, 0xD8, 0xFF);
        }

        public static bool PngCompatible(Stream stream)
        {
            return StartsWith(stream, 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A);
        }

        public static bool GifCompatible(Stream stream)
        {
            return StartsWith(stream, (byte)'G', (byte)'I', (byte)'F', (byte)'8');
        }

        private static bool StartsWith(Stream stream, params byte[] signature)
        {
            var position = stream.Position;
            var header = new byte[signature.Length];
            var read = stream.Read(header, 0, header.Length);
            stream.Position = position;
            if (read != header.Length)
            {
                return false;
            }
            for (var i = 0; i < signature.Length; i++)
            {
                if (header[i] != signature[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
