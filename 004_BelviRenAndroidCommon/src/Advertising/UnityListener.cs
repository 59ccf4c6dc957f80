/*
 * Receives Unity Ads callbacks and turns them into provider calls. It keeps track of whether
 * inventory has been fetched and whether the last video was skipped.
 */
using Android.Runtime;
using Com.Unity3d.Ads.Android;
using Java.Lang;

namespace BelviRen.Android.Common.Advertising
{
    public class UnityListener : Object, IUnityAdsListener
    {
        private readonly AndroidUnityProvider _provider;
        private bool _isSkipped;
        
        public UnityListener(AndroidUnityProvider provider)
        {
            _provider = provider;
            IsInventoryAvailable = false;
            // Starts as skipped, so a hide that comes with no video-completed callback counts as a
            // close, not a completion.
            _isSkipped = true;
        }

        public bool IsInventoryAvailable { get; private set; }

        public void OnFetchCompleted()
        {
            IsInventoryAvailable = true;
        }

        public void OnFetchFailed()
        {
            IsInventoryAvailable = false;
        }

        public void OnHide()
        {
            if (_isSkipped)
            {
                _provider.OnAdvertisingClosed();
            }
            else
            {
                _provider.OnAdvertisingCompleted();
            }
            // Reset so the next ad again defaults to closed unless its own completion callback
            // says otherwise.
            _isSkipped = true;
        }

        public void OnShow()
        {
        }

        public void OnVideoCompleted(string itemKey, bool isSkipped)
        {
            _isSkipped = isSkipped;
        }

        public void OnVideoStarted()
        {
            _provider.OnAdvertisingStarted();
        }
    }
}
