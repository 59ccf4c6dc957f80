/*
 * Translates Zenteza SDK events into provider calls. It reports a start when an ad begins and then
 * one completed or closed result for each started ad.
 */
using Com.Zenteza.Publisher;
using Java.Lang;

namespace BelviRen.Android.Common
{
    /// <summary>
    /// Reports Zenteza outcomes through the provider; results are sent from OnVideoView, not
    /// OnAdEnd.
    /// </summary>
    public class ZentezaListener : Object, IEventListener
    {
        private AndroidZentezaProvider _provider;
        /// <summary>
        /// Stops a result being reported for an ad that did not report a start, and stops a second
        /// result for the same ad.
        /// </summary>
        private bool _isAdStarted;

        public ZentezaListener(AndroidZentezaProvider provider)
        {
            _provider = provider;
        }

        public void OnAdEnd(bool wasCallToActionClicked)
        {
        }

        public void OnAdPlayableChanged(bool isAdPlayable)
        {
        }

        public void OnAdStart()
        {
            _provider.OnAdvertisingStarted();
            _isAdStarted = true;
        }

        public void OnAdUnavailable(string reason)
        {
        }

        public void OnVideoView(bool isCompletedView, int watchedMillis, int videoDurationMillis)
        {
            if (!_isAdStarted)
            {
                return;
            }

            // A completed view reports completed and any other view reports closed. The watched
            // and total durations are not used.
            if (isCompletedView)
            {
                _provider.OnAdvertisingCompleted();
            }
            else
            {
                _provider.OnAdvertisingClosed();
            }

            _isAdStarted = false;
        }
    }
}
