/*
 * Links video frames to shader effects. Description2EffectType returns IYuvConversion for YUV
 * descriptions and null otherwise, including for a null description. SetupEffect copies a
 * VideoFrameYuv's U, V and alpha textures and UV scale into an IYuvConversion effect. It does
 * nothing when either cast fails, and it leaves the main texture untouched.
 */
using System;
using Pulse.Graphics;

namespace Pulse.Video
{
    public class VideoFrameEffectBinder : IVideoFrameEffectBinder
    {

        public Type Description2EffectType(VideoDescription description)
        {
            Type effectType = null;
            if (description != null && description.FrameFormat == VideoFrameFormat.Yuv)
            {
                effectType = typeof(IYuvConversion);
            }

            return effectType;
        }

        public void SetupEffect(Effect effect, VideoFrame frame)
        {
            var yuvFrame = frame as VideoFrameYuv;
            if (yuvFrame != null)
            {
                var yuv = effect as IYuvConversion;
                if (yuv != null)
                {
                    yuv.U = yuvFrame.UTexture;
                    yuv.V = yuvFrame.VTexture;
                    yuv.A = yuvFrame.ATexture;

                    yuv.UvTexCoordScale = yuvFrame.UvCoordinateScale;
                }
            }
        }


        /// <summary>
        /// Shared binder instance for callers that need no custom binding.
        /// </summary>
        public static IVideoFrameEffectBinder DefaultBinder = new VideoFrameEffectBinder();

    }
}
