/*
 * Reads the app's version name from the Android package manager once, at construction, and returns
 * that same string as AppVersion.
 */
using Android.App;
using BelviRen.Social.Services;

namespace BelviRen.Android
{
	public class AndroidApplicationInfo: IApplicationInfo
	{
		private readonly string _versionName;

		public AndroidApplicationInfo(Activity activity)
		{
			_versionName = activity.PackageManager.GetPackageInfo(activity.PackageName, 0).VersionName;
		}

		public string AppVersion { get { return _versionName; } }
	}
}
