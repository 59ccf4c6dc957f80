/*
 * Disposable decoder that describes its video and decodes raw frames by number.
 */
using System;

namespace Pulse.Video
{
	public interface IVideoDecoder : IDisposable
	{
		VideoDescription Description { get; }

		VideoFrameRaw DecodeFrame(int frameNumber);
	}
}
