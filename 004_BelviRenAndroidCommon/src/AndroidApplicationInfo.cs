/*
 * Reads the app's version name from the package manager once, in the constructor, and returns that
 * stored value as the app version.
 */
using Android.App;
using BelviRen.Social.Services;

namespace BelviRen.Android.Common
{
    public class AndroidApplicationInfo : IApplicationInfo
    {
        private readonly string _versionName;

        public AndroidApplicationInfo(Activity activity)
        {
            _versionName = activity.PackageManager.GetPackageInfo(activity.PackageName, 0).VersionName;
        }

        public string AppVersion
        {
            get
            {
                return _versionName;
            }
        }
    }
}
