/*
 * Turns Zenteza event callbacks into the provider's started, completed and closed events. Only ad
 * start and video view are handled, and the other callbacks are ignored.
 */
using Java.Lang;
using Object = Java.Lang.Object;
using Com.Zenteza.Publisher;

namespace BelviRen
{
    public class ZentezaListener : Object, IEventListener
    {
        private AndroidZentezaProvider _provider;

        private bool _isAdStarted;

        public ZentezaListener(AndroidZentezaProvider provider)
        {
            _provider = provider;
        }

        public void OnAdEnd(bool wasCallToActionClicked) {}
        public void OnAdPlayableChanged(bool isAdPlayable) {}
        public void OnAdStart()
        {
            _provider.OnAdvertisingStarted();
            _isAdStarted = true;
        }
        public void OnAdUnavailable(string reason) {}

        public void OnVideoView(bool isCompletedView, int watchedMillis, int videoDurationMillis)
        {
            // A video view without a preceding start is ignored. The flag is cleared afterwards,
            // so each start yields at most one completed or closed event.
            if (!_isAdStarted)
            {
                return;
            }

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
