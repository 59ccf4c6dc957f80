// Stands in for android.content.res.Resources and Configuration of Xamarin's Mono.Android. The app's
// resources (icon, Theme.Splash) are compiled into its Resource class by 008's build; the names that
// its code looks up at run time (a notification layout and its views) are not among them, and no
// identifier is found by name.
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	[Register("android/content/res/Resources")]
	public sealed class Resources : Java.Lang.Object
	{
		public DisplayMetrics DisplayMetrics
		{
			get
			{
				var metrics = new DisplayMetrics();
				Android.Views.Display.Default.GetMetrics(metrics);
				return metrics;
			}
		}

		/// <summary>
		/// 0, Android's answer for a resource that does not exist.
		/// </summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			return 0;
		}
	}

	[Register("android/content/res/Configuration")]
	public sealed class Configuration : Java.Lang.Object
	{
	}
}
