/*
 * Receives Chartboost callbacks and passes them to AndroidChartboostProvider. Interstitial
 * display, close and dismiss become interstitial events, and a rewarded video's display and close
 * become started, completed or closed. Interstitial load failures and caching are only logged as
 * warnings.
 */
using Com.Chartboost.Sdk;
using Com.Chartboost.Sdk.Model;
using MetroLog;

namespace BelviRen.Android.Common
{
    public class ChartboostListener : ChartboostDelegate
    {
        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger<ChartboostListener>();

        private readonly AndroidChartboostProvider _provider;
        private bool _isCompleted;

        public ChartboostListener(AndroidChartboostProvider provider)
        {
            _provider = provider;
        }

        public override void DidFailToLoadInterstitial(string p0, CBError.CBImpressionError p1)
        {
            Log.Warn("Location = " + p0 + "Exception = " + p1.ToString());
        }

        public override void DidCloseInterstitial(string p0)
        {
            _provider.OnInterstitialClosed();
        }

        public override void DidDisplayInterstitial(string p0)
        {
            _provider.OnInterstitialShow();
        }

        public override void DidDismissInterstitial(string p0)
        {
            _provider.OnInterstitialClosed();
        }

        public override void DidCacheInterstitial(string p0)
        {
            Log.Warn("DidCacheInterstitial = " + p0);
        }

        public override void DidDisplayRewardedVideo(string location)
        {
            _provider.OnAdvertisingStarted();
            // Cleared when the video is displayed, so each video starts as not completed whatever
            // the previous one did.
            _isCompleted = false;
        }

        public override void DidCompleteRewardedVideo(string location, int reward)
        {
            _isCompleted = true;
        }

        public override void DidCloseRewardedVideo(string p0)
        {
            // A close after a completion callback reports completed; a close with no completion
            // callback reports closed.
            if (_isCompleted)
            {
                _provider.OnAdvertisingCompleted();
            }
            else
            {
                _provider.OnAdvertisingClosed();
            }
        }
    }
}
