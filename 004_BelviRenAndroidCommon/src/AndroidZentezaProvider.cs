/*
 * Adapts the Zenteza publisher SDK to the advertising provider interface, for rewarded video only.
 * Init takes the SDK's shared instance, initializes it with the activity and app id, and installs
 * a ZentezaListener as its event listener. That listener reports back through
 * OnAdvertisingStarted, OnAdvertisingCompleted and OnAdvertisingClosed, which raise this class's
 * events. Availability, playback, pause and resume are passed straight to the SDK.
 */
using System;
using Android.App;
using Com.Zenteza.Publisher;
using BelviRen.Advertising;
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Android.Common
{
    /// <summary>
    /// Zenteza adapter for rewarded video. Init must run before Available, PlayAd, OnResume or
    /// OnPause, because they all use _sdk.
    /// </summary>
    public class AndroidZentezaProvider : IAdvertisingProvider
    {
        private readonly string _appId;
        private readonly Activity _context;

        private ZentezaPub _sdk;
        private ZentezaListener _listener;

        public event Action AdvertisingStarted = () => { };
        public event Action AdvertisingCompleted = () => { };
        public event Action AdvertisingClosed = () => { };
        public event Action InterstitialClosed = () => { };
        public event Action InterstitialShow = () => { };

        public AndroidZentezaProvider(Activity context, string appId)
        {
            _appId = appId;
            _context = context;
        }

        public BonusEvent.Category IncentiveCategory
        {
            get { return BonusEvent.Category.ZentezaAds; }
        }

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

        public void OnInterstitialClosed()
        {
        }

        public void Init()
        {
            // ZentezaPub.Instance is a shared singleton, so calling Init twice adds a second
            // listener setup on the same SDK object.
            _sdk = ZentezaPub.Instance;
            _listener = new ZentezaListener(this);
            _sdk.Init(_context, _appId);
            _sdk.SetEventListeners(new IEventListener[] { _listener });
        }

        public bool Available()
        {
            // Reports the SDK's current playable state directly; this class keeps no cached flag
            // of its own.
            return _sdk.IsAdPlayable;
        }

        public void PlayAd()
        {
            _sdk.PlayAd();
        }

        public void OnResume()
        {
            _sdk.OnResume();
        }

        public void OnPause()
        {
            _sdk.OnPause();
        }

        /// <summary>
        /// Interstitials are not supported here, so this method does nothing, and HandleBackKey
        /// returns false to leave the back key to the caller.
        /// </summary>
        public void ShowInterstitial()
        {
        }

        public bool HandleBackKey()
        {
            return false;
        }
    }
}
