/*
 * Android launch options: title, stencil bits, forced orientation, and eight sound sources by
 * default.
 */
namespace Pulse.Platform.Android
{
	public class AndroidPlatformOptions : PlatformOptions
	{
		public bool WindowTitle;
		public int Stencil;
		public ForceOrientation ForcedOrientation;

		public AndroidPlatformOptions()
		{
			SoundSources = 8;
			WindowTitle = false;
		}
	}
}
