/*
 * Adapts the Chartboost SDK to the advertising provider interface, using the "Default" location
 * for rewarded videos and "Home Screen" for interstitials. Init starts the SDK, runs its create
 * and start lifecycle steps, caches one ad of each type and installs a ChartboostListener. That
 * listener reports back through the OnAdvertising and OnInterstitial methods, which raise this
 * class's events. OnResume, OnPause and HandleBackKey pass the host activity's lifecycle and back
 * key on to the SDK.
 */
using System;
using Android.App;
using Com.Chartboost.Sdk;
using MetroLog;
using BelviRen.Advertising;
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Android.Common
{
    public class AndroidChartboostProvider : IAdvertisingProvider
    {
        private readonly string _appId;
        private readonly string _signature;
        private readonly Activity _activity;

        private ChartboostListener _handler;

        public event Action AdvertisingStarted = () => { };
        public event Action AdvertisingCompleted = () => { };
        public event Action AdvertisingClosed = () => { };
        public event Action InterstitialClosed = () => { };
        public event Action InterstitialShow = () => { };

        public AndroidChartboostProvider(Activity activity, string appId, string signature)
        {
            _appId = appId;
            _signature = signature;
            _activity = activity;
        }

        public BonusEvent.Category IncentiveCategory
        {
            get { return BonusEvent.Category.ChartboostAds; }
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
            InterstitialClosed();
        }

        public void OnInterstitialShow()
        {
            InterstitialShow();
        }

        public void Init()
        {
            _handler = new ChartboostListener(this);
            Chartboost.StartWithAppId(_activity, _appId, _signature);
            Chartboost.OnCreate(_activity);
            Chartboost.OnStart(_activity);
            // Tells the SDK not to request interstitials during the app's first session.
            Chartboost.SetShouldRequestInterstitialsInFirstSession(false);
            Chartboost.CacheInterstitial("Home Screen");
            Chartboost.CacheRewardedVideo("Default");
            Chartboost.SetDelegate(_handler);
        }

        public bool Available()
        {
            // When no rewarded video is cached, a cache request is started and availability is
            // checked again. That second check returns whatever the SDK reports right after the
            // request, so a false result leaves a cache request pending for a later call.
            var result = Chartboost.HasRewardedVideo("Default");
            if (!result)
            {
                Chartboost.CacheRewardedVideo("Default");
            }
            return Chartboost.HasRewardedVideo("Default");
        }

        public void PlayAd()
        {
            Chartboost.ShowRewardedVideo("Default");
        }

        public void OnResume()
        {
            Chartboost.OnResume(_activity);
        }

        public void OnPause()
        {
            Chartboost.OnPause(_activity);
        }

        public void ShowInterstitial()
        {
            // Shows the interstitial only if one is already cached; otherwise the call does
            // nothing.
            if (Chartboost.HasInterstitial("Home Screen"))
            {
                Chartboost.ShowInterstitial("Home Screen");
            }
        }

        public bool HandleBackKey()
        {
            return Chartboost.OnBackPressed();
        }
    }
}
