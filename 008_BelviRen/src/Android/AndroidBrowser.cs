/*
 * Opens a URI by starting a view intent from the given activity, which lets Android pick the app
 * that shows it.
 */
using System;
using Android.Content;

using BelviRen.Social.Services;

using AndroidUri = Android.Net.Uri;
using AndroidActivity = Android.App.Activity;

namespace BelviRen.Android
{
	public class AndroidBrowser : IBrowser
	{
		private readonly AndroidActivity _activity;

		public AndroidBrowser(AndroidActivity activity)
		{
			_activity = activity;
		}

		public void OpenPage(string uri)
		{
			_activity.StartActivity(new Intent(Intent.ActionView, AndroidUri.Parse(uri)));
		}
	}
}
