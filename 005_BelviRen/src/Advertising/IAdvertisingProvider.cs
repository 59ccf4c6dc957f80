/*
 * Contract for an ad provider with lifecycle hooks (Init, OnResume, OnPause, back-key handling)
 * and two ad paths. PlayAd reports through started, completed and closed events, and
 * ShowInterstitial through its own show and closed events.
 */
using System;
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Advertising {
    public interface IAdvertisingProvider {
        void Init();
        bool Available();
        void PlayAd();
        void OnResume();
        void OnPause();
        void ShowInterstitial();
        bool HandleBackKey();
        /// <summary>
        /// Links the PlayAd path to a BonusEvent category.
        /// </summary>
        BonusEvent.Category IncentiveCategory { get; }
        event Action AdvertisingStarted;
        event Action AdvertisingCompleted;
        event Action AdvertisingClosed;

        event Action InterstitialShow;
        event Action InterstitialClosed;
    }
}
