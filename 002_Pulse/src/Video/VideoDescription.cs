/*
 * Plain data about a decoded video: format, frame size and count, rate, alpha flags and main
 * buffer size; the YUV form adds U, V and alpha buffer sizes and a UV texture coordinate scale.
 */
namespace Pulse.Video
{
    public class VideoDescription
    {
        public VideoFrameFormat FrameFormat;

        public uint FrameWidth;
        public uint FrameHeight;

        public uint TotalFrames;

        public float FrameRate;

        public bool Alpha;
        public bool PremultAlpha;

        public Size FrameBufferSize;
    }

    public class VideoDescriptionYuv : VideoDescription
    {
        public Size UBufferSize;
        public Size VBufferSize;
        public Size ABufferSize;

        public Vector2D UvTexCoordScale;
    }
}
