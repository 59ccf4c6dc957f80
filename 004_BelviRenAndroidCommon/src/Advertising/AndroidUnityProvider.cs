/*
 * Adapts the Unity Ads SDK to the game's advertising provider interface for rewarded video. Init
 * creates a UnityListener bound to this provider and passes it to the SDK. The listener then calls
 * the OnAdvertising methods, which raise the matching events. Init must run before Available,
 * because Available reads the listener's inventory flag.
 */
using System;
using Android.App;
using Com.Unity3d.Ads.Android;
using BelviRen.Advertising;
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Android.Common.Advertising
{
    public class AndroidUnityProvider : IAdvertisingProvider
    {
        private readonly Activity _activity;
        private readonly string _gameId;
        private UnityListener _unityListener;
        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action AdvertisingStarted = () => { };
        public event Action AdvertisingCompleted = () => { };
        public event Action AdvertisingClosed = () => { };
        public event Action InterstitialClosed = () => { };
        public event Action InterstitialShow = () => { };

        public AndroidUnityProvider(Activity activity, string gameId)
        {
            _activity = activity;
            _gameId = gameId;
        }

        public BonusEvent.Category IncentiveCategory
        {
            get { return BonusEvent.Category.UnityAds; }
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

        public void Init()
        {
            _unityListener = new UnityListener(this);
            UnityAds.Init(_activity, _gameId, _unityListener);
        }

        public bool Available()
        {
            // True only after the SDK has reported a completed fetch and also says an ad can be
            // shown right now.
            return _unityListener.IsInventoryAvailable && UnityAds.CanShow();
        }

        public void PlayAd()
        {
            UnityAds.Show();
        }

        public void OnResume()
        {
            UnityAds.ChangeActivity(_activity);
        }

        public void OnPause()
        {
        }

        public bool HandleBackKey()
        {
            return false;
        }

        public void ShowInterstitial()
        {
        }
    }
}
