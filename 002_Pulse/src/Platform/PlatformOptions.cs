/*
 * Holds platform settings: a count of sound sources and a refresh rate divider that starts at 1.
 */
namespace Pulse.Platform
{
	public class PlatformOptions
	{
        private uint _rateDivider;

        public int SoundSources;

		public PlatformOptions()
		{
			RefreshRateDivider = 1;
		}

        public uint RefreshRateDivider
        {
            get
            {
                return _rateDivider;
            }
            set
            {
                // A zero divider is ignored, so the divider stays at least 1.
                if (value > 0)
                {
                    _rateDivider = value;
                }
            }
        }
	}
}
