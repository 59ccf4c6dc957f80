using System;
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
    }
}
