/*
 * Opens store pages through view intents: an app's page by package name, or this app's rating page
 * taken from the message config.
 */
using Android.App;
using Android.Content;
using Android.Net;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Services;

namespace BelviRen.Android.Common
{
	public class AndroidMarket : IStore
	{
		private readonly Activity _activity;

		private readonly ConfigProvider _configProvider;

		public AndroidMarket(Activity activity, ConfigProvider configProvider)
		{
			_activity = activity;
			_configProvider = configProvider;
		}

		public void OpenApp(string appId)
		{
			OpenPackage(appId);
		}

		private void OpenPackage(string appPackageName)
		{
			// The market scheme needs a store app; when no activity handles it, the catch opens
			// the same page on the web.
			try
			{
				_activity.StartActivity(new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + appPackageName)));
			}
			catch (ActivityNotFoundException)
			{
				_activity.StartActivity(new Intent(Intent.ActionView,
					Uri.Parse("http://play.google.com/store/apps/details?id=" + appPackageName)));
			}
		}

		public void OpenMe()
		{
			// The rating link comes from config, not from a package name.
			var cfg = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
			_activity.StartActivity(new Intent(Intent.ActionView, Uri.Parse(cfg.RateUsUrlAndroid)));
		}

	}
}
