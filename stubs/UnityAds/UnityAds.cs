// Stands in for com.unity3d.ads.android.UnityAds of the Unity Ads SDK. No ad server is reached, so
// no ad is ever loaded: the fetch that Init starts fails, and so does a show, through the listener's
// OnFetchFailed, as the SDK answers when it has no ad.
using System;
using Android.App;

namespace Com.Unity3d.Ads.Android
{
	public static class UnityAds
	{
		private static IUnityAdsListener _listener;

		public static void Init(Activity activity, string gameId, IUnityAdsListener listener)
		{
			_listener = listener;
			Console.Error.WriteLine("UnityAds: initialized for game " + gameId + "; no ad fetched");
			Fail();
		}

		public static bool CanShow()
		{
			return false;
		}

		public static bool Show()
		{
			Fail();
			return false;
		}

		/// <summary>
		/// The activity that ads would be shown over.
		/// </summary>
		public static void ChangeActivity(Activity activity) { }

		private static void Fail()
		{
			if (_listener != null)
			{
				_listener.OnFetchFailed();
			}
		}
	}
}
