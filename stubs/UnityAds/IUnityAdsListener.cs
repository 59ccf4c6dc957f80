// Stands in for com.unity3d.ads.android.IUnityAdsListener of the Unity Ads SDK: the callbacks of
// fetching and showing a video ad.
using Android.Runtime;

namespace Com.Unity3d.Ads.Android
{
	[Register("com/unity3d/ads/android/IUnityAdsListener")]
	public interface IUnityAdsListener : IJavaObject
	{
		void OnFetchCompleted();
		void OnFetchFailed();
		void OnHide();
		void OnShow();
		void OnVideoCompleted(string itemKey, bool isSkipped);
		void OnVideoStarted();
	}
}
