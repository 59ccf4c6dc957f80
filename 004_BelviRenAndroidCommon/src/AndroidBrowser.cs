/*
 * Opens a URI through a view intent started from the held activity, so Android picks which app
 * shows it.
 */
using Android.App;
using Android.Content;
using Android.Net;
using BelviRen.Social.Services;

namespace BelviRen.Android.Common
{
	public class AndroidBrowser : IBrowser
	{
		private readonly Activity _activity;

		public AndroidBrowser(Activity activity)
		{
			_activity = activity;
		}

		public void OpenPage(string uri)
		{
			_activity.StartActivity(new Intent(Intent.ActionView, Uri.Parse(uri)));
		}
	}

}
