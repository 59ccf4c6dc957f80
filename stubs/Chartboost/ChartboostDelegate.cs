// Stands in for com.chartboost.sdk.ChartboostDelegate of the Chartboost SDK: the callbacks of ads
// at a location, each doing nothing until the app overrides it.
using Com.Chartboost.Sdk.Model;

namespace Com.Chartboost.Sdk
{
	public abstract class ChartboostDelegate : Java.Lang.Object
	{
		public virtual void DidCacheInterstitial(string location) { }
		public virtual void DidFailToLoadInterstitial(string location, CBError.CBImpressionError error) { }
		public virtual void DidDisplayInterstitial(string location) { }
		public virtual void DidCloseInterstitial(string location) { }
		public virtual void DidDismissInterstitial(string location) { }
		public virtual void DidFailToLoadRewardedVideo(string location, CBError.CBImpressionError error) { }
		public virtual void DidDisplayRewardedVideo(string location) { }
		public virtual void DidCompleteRewardedVideo(string location, int reward) { }
		public virtual void DidCloseRewardedVideo(string location) { }
	}
}
