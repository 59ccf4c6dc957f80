/*
 * Maps a video description to an effect Type and sets up an effect for a frame.
 */
using Pulse.Graphics;
using System;

namespace Pulse.Video
{
	public interface IVideoFrameEffectBinder
	{
		Type Description2EffectType(VideoDescription description);

		void SetupEffect(Effect effect, VideoFrame frame);
	}
}
