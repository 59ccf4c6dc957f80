using System;
using Pulse.Graphics;

namespace Pulse.Video
{
    /// <summary>
    /// An RGB frame: one texture.
    /// </summary>
    public class VideoFrameRgb : VideoFrame
    {
    }

    /// <summary>
    /// A YUV frame: FrameTexture holds the Y plane, the others the chroma and alpha planes.
    /// </summary>
    public class VideoFrameYuv : VideoFrame
    {
        public Texture2D UTexture { get; set; }
        public Texture2D VTexture { get; set; }
        public Texture2D ATexture { get; set; }
        public Vector2D UvCoordinateScale { get; set; }
    }

    /// <summary>
    /// Decodes frames of a video on demand into textures that are made once and then refilled. The
    /// last frame asked for is kept, so asking again costs nothing. New frames go by turns into
    /// DefaultVideoBufferLevel sets of textures, so a set is refilled only after the others, while
    /// the GPU may still draw from it. With no decoder there are no frames.
    /// </summary>
    public class VideoFrameSource : IDisposable
    {
        readonly IGraphicsDevice _device;
        readonly IVideoDecoder _decoder;
        readonly VideoFrame[] _frames;
        int _next;
        VideoFrame _frame;

        /// <summary>
        /// Texture sets per source; a platform may raise it for devices that need it.
        /// </summary>
        public static int DefaultVideoBufferLevel = 2;

        public VideoFrameSource(IGraphicsDevice device, IVideoDecoder decoder)
        {
            _device = device;
            _decoder = decoder;
            _frames = new VideoFrame[DefaultVideoBufferLevel];
        }

        /// <summary>
        /// Frames past the end are clamped to the last one; null when there is nothing to show.
        /// </summary>
        public VideoFrame GetFrame(int frameNumber)
        {
            if (_decoder == null)
                return null;
            var description = _decoder.Description;
            if (description.TotalFrames > 0 && frameNumber >= description.TotalFrames)
                frameNumber = (int)description.TotalFrames - 1;
            if (_frame != null && _frame.FrameNumber == frameNumber)
                return _frame;
            var raw = _decoder.DecodeFrame(frameNumber);
            if (raw == null)
                return _frame;
            if (_frames[_next] == null)
                _frames[_next] = description.FrameFormat == VideoFrameFormat.Yuv ? (VideoFrame)new VideoFrameYuv() : new VideoFrameRgb();
            _frame = _frames[_next];
            _next = (_next + 1) % _frames.Length;
            _frame.FrameNumber = frameNumber;
            _frame.FrameTexture = Fill(_frame.FrameTexture, raw.FrameBuffer, description.FrameBufferSize,
                description.FrameFormat == VideoFrameFormat.Yuv ? SurfaceFormat.Luminance : SurfaceFormat.Rgba8888, description.PremultAlpha);
            var yuv = _frame as VideoFrameYuv;
            var yuvRaw = raw as VideoFrameYuvRaw;
            var yuvDescription = description as VideoDescriptionYuv;
            if (yuv != null && yuvRaw != null && yuvDescription != null)
            {
                yuv.UTexture = Fill(yuv.UTexture, yuvRaw.UBuffer, yuvDescription.UBufferSize, SurfaceFormat.Luminance, false);
                yuv.VTexture = Fill(yuv.VTexture, yuvRaw.VBuffer, yuvDescription.VBufferSize, SurfaceFormat.Luminance, false);
                if (description.Alpha)
                    yuv.ATexture = Fill(yuv.ATexture, yuvRaw.ABuffer, yuvDescription.ABufferSize, SurfaceFormat.Luminance, false);
                yuv.UvCoordinateScale = yuvDescription.UvTexCoordScale;
            }
            return _frame;
        }

        Texture2D Fill(Texture2D texture, IntPtr data, Size size, SurfaceFormat format, bool premultiplied)
        {
            if (texture == null)
                return _device.CreateTexture<Texture2D>(format, size.Width, size.Height, premultiplied, data);
            texture.SetData(data);
            return texture;
        }

        public void Dispose()
        {
            foreach (var frame in _frames)
            {
                if (frame == null)
                    continue;
                DisposeTexture(frame.FrameTexture);
                var yuv = frame as VideoFrameYuv;
                if (yuv != null)
                {
                    DisposeTexture(yuv.UTexture);
                    DisposeTexture(yuv.VTexture);
                    DisposeTexture(yuv.ATexture);
                }
            }
            _frame = null;
            if (_decoder != null)
                _decoder.Dispose();
        }

        static void DisposeTexture(Texture2D texture)
        {
            if (texture != null)
                texture.Dispose();
        }
    }
}
