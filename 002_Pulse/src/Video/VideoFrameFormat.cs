/*
 * Two frame formats with implicit values: Rgb is 0 and Yuv is 1.
 */
namespace Pulse.Video
{
	public enum VideoFrameFormat
	{
		Rgb,
		Yuv
	}
}
