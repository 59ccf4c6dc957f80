/*
 * Adapts the Zenteza publisher SDK to the advertising provider interface. Init takes the SDK
 * singleton, starts it for the activity and registers a ZentezaListener, whose callbacks raise the
 * three events through the On* methods. Every other SDK call goes through _sdk, which Init
 * assigns, so Init must run first. Interstitials are not supported here, and the back key is never
 * consumed.
 */
using System;
using Android.App;
using Com.Zenteza.Publisher;
using BelviRen.Advertising;

namespace BelviRen
{
    public class AndroidZentezaProvider : IAdvertisingProvider
    {
        private readonly Activity _context;
        private ZentezaPub _sdk;
        private ZentezaListener _listener;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action AdvertisingStarted = ()=>{ };
        public event Action AdvertisingCompleted = ()=>{ };
        public event Action AdvertisingClosed = ()=>{ };


        public void OnAdvertisingStarted()
        {
            AdvertisingStarted();
        }

        public void OnAdvertisingCompleted()
        {
            AdvertisingCompleted();
        }

        public void OnAdvertisingClosed()
        {
            AdvertisingClosed();
        }


        public AndroidZentezaProvider(Activity context)
        {
            _context = context;
        }

        public void Init()
        {
            _sdk = ZentezaPub.Instance;
            _listener = new ZentezaListener(this);

            _sdk.Init(_context, "ZENTEZA_APP_ID");
            _sdk.SetEventListeners(_listener);
        }

        /// <summary>
        /// Returns the SDK's own playable flag and does not request a load.
        /// </summary>
        public bool Available()
        {
            return _sdk.IsAdPlayable;
        }

        public void PlayAd()
        {
            _sdk.PlayAd();
        }

        public void ShowInterstitial()
        {}

        public void OnResume()
        {
            _sdk.OnResume();
        }

        public void OnPause()
        {
            _sdk.OnPause();
        }

        public bool HandleBackKey()
        {
            return false;
        }
    }
}
