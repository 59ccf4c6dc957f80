/*
 * Supplies a fixed application version string through IApplicationInfo.
 */
using BelviRen.Social.Services;

namespace BelviRen.Social
{
    public class ApplicationInfo : IApplicationInfo
	{
		public ApplicationInfo()
		{
			AppVersion = "1.5.32";
		}

		public string AppVersion { get; private set; }
	}
}
