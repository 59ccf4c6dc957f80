/*
 * Translates Chartboost rewarded-video callbacks into the provider's events, tracking whether the
 * video finished so that a close is reported either as completion or as an early close.
 */
using Com.Chartboost.Sdk;

namespace BelviRen
{
    public class ChartboostListener : ChartboostDelegate
    {
        private readonly AndroidChartboostProvider _provider;

        /// <summary>
        /// Cleared when a video is displayed and set when it completes. On close, it decides which
        /// event fires, so a close without a completion since the last display counts as closed.
        /// </summary>
        private bool _isCompleted;

        public ChartboostListener(AndroidChartboostProvider provider)
        {
            _provider = provider;
        }

        public override void DidDisplayRewardedVideo(string location)
        {
            _provider.OnAdvertisingStarted();
            _isCompleted = false;
        }

        public override void DidCompleteRewardedVideo(string location, int reward)
        {
            _isCompleted = true;
        }


        public override void DidCloseRewardedVideo(string p0)
        {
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
