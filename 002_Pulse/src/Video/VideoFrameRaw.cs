/*
 * Decoded frames as a frame number plus native plane pointers; in the YUV form, FrameBuffer holds
 * the Y plane and the other three properties hold U, V and alpha.
 */
using System;

namespace Pulse.Video
{
    public class VideoFrameRaw
    {

        public VideoFrameRaw()
        {
        }

        public int FrameNumber { get; set; }

        public IntPtr FrameBuffer { get; set; }
    }

    public class VideoFrameYuvRaw : VideoFrameRaw
    {
        public VideoFrameYuvRaw()
        {
        }

        public IntPtr UBuffer { get; set; }

        public IntPtr VBuffer { get; set; }

        public IntPtr ABuffer { get; set; }
    }
}
