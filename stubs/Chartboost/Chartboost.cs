// Stands in for com.chartboost.sdk.Chartboost of the Chartboost SDK (ads). No ad server is reached,
// so no ad is ever loaded: a cache or a show answers through the delegate's failure callback, as the
// SDK does when it has no ad for the location, and the activity's lifecycle is only kept.
using System;
using Android.App;
using Com.Chartboost.Sdk.Model;

namespace Com.Chartboost.Sdk
{
	public static class Chartboost
	{
		private static ChartboostDelegate _delegate;

		public static void StartWithAppId(Activity activity, string appId, string appSignature)
		{
			Console.Error.WriteLine("Chartboost: started for app " + appId);
		}

		public static void OnCreate(Activity activity) { }
		public static void OnStart(Activity activity) { }
		public static void OnResume(Activity activity) { }
		public static void OnPause(Activity activity) { }

		public static void SetShouldRequestInterstitialsInFirstSession(bool shouldRequest) { }

		public static void SetDelegate(ChartboostDelegate chartboostDelegate)
		{
			_delegate = chartboostDelegate;
		}

		public static bool HasInterstitial(string location)
		{
			return false;
		}

		public static bool HasRewardedVideo(string location)
		{
			return false;
		}

		public static void CacheInterstitial(string location)
		{
			FailInterstitial(location);
		}

		public static void ShowInterstitial(string location)
		{
			FailInterstitial(location);
		}

		public static void CacheRewardedVideo(string location)
		{
			FailRewardedVideo(location);
		}

		public static void ShowRewardedVideo(string location)
		{
			FailRewardedVideo(location);
		}

		/// <summary>
		/// True when an ad on screen took the back key; none is ever shown.
		/// </summary>
		public static bool OnBackPressed()
		{
			return false;
		}

		private static void FailInterstitial(string location)
		{
			if (_delegate != null)
			{
				_delegate.DidFailToLoadInterstitial(location, CBError.CBImpressionError.NoAdFound);
			}
		}

		private static void FailRewardedVideo(string location)
		{
			if (_delegate != null)
			{
				_delegate.DidFailToLoadRewardedVideo(location, CBError.CBImpressionError.NoAdFound);
			}
		}
	}
}
