/*
 * Base for a frame shown as a Texture2D with its frame number; only subclasses can construct it.
 */
using Pulse.Graphics;

namespace Pulse.Video
{
    public abstract class VideoFrame
    {
        protected VideoFrame()
        {
        }

        public int FrameNumber { get; set; }

        public Texture2D FrameTexture { get; set; }
    }
}
