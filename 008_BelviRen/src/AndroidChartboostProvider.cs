/*
 * Wraps the Chartboost SDK as an advertising provider. Init starts the SDK for one activity,
 * caches a home-screen interstitial and a rewarded video, and registers a ChartboostListener. That
 * listener calls back into the On* methods, which raise the three events. Init must run before
 * Available, PlayAd or ShowInterstitial, since it starts the SDK. OnResume, OnPause and
 * HandleBackKey pass the host activity's lifecycle and back key on to the SDK.
 */
using System;
using Android.App;
using Com.Chartboost.Sdk;
using BelviRen.Advertising;

namespace BelviRen
{
    public class AndroidChartboostProvider : IAdvertisingProvider
    {
        private readonly Activity _activity;

        /// <summary>
        /// Each event starts with an empty handler, so the On* methods can raise it with no null
        /// check even when nobody has subscribed.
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


        private ChartboostListener _handler;

        public AndroidChartboostProvider(Activity activity)
        {
            _activity = activity;
        }


        public void Init()
        {
            _handler = new ChartboostListener(this);

            Chartboost.StartWithAppId(_activity, "CHARTBOOST_APP_ID", "CHARTBOOST_APP_SIGNATURE");
            Chartboost.OnCreate(_activity);
            Chartboost.OnStart(_activity);
            Chartboost.SetShouldRequestInterstitialsInFirstSession(false);
            
            // Preloading here lets Available and ShowInterstitial find content that is already
            // cached.
            Chartboost.CacheInterstitial(CBLocation.LocationHomeScreen);
            Chartboost.CacheRewardedVideo(CBLocation.LocationDefault);
            Chartboost.SetDelegate(_handler);
        }

        public bool Available()
        {
            var hasRewardedVideo = Chartboost.HasRewardedVideo(CBLocation.LocationDefault);
            // When no video is cached, a load is requested and the check is repeated, so the
            // result can still be false while that load is pending.
            if (!hasRewardedVideo)
            {
                Chartboost.CacheRewardedVideo(CBLocation.LocationDefault);
            }

            return Chartboost.HasRewardedVideo(CBLocation.LocationDefault);
        }

        public void PlayAd()
        {
            Chartboost.ShowRewardedVideo(CBLocation.LocationDefault);
        }

        public void ShowInterstitial()
        {
            // Does nothing when no interstitial is cached for the home-screen location.
            if (Chartboost.HasInterstitial(CBLocation.LocationHomeScreen))
            {
                Chartboost.ShowInterstitial(CBLocation.LocationHomeScreen);                
            }
        }

        public void OnResume()
        {
            Chartboost.OnResume(_activity);
        }

        public void OnPause()
        {
            Chartboost.OnPause(_activity);
        }

        public bool HandleBackKey()
        {
            return Chartboost.OnBackPressed();
        }
    }
}
