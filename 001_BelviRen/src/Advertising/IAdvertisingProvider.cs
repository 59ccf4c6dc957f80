/*
 * Contract for an ad source: setup, an availability check, two ways to show an ad, app pause and
 * resume hooks, a back-key handler returning bool, and three ad events.
 */
using System;

namespace BelviRen.Advertising
{
    public interface IAdvertisingProvider
    {
        void Init();
        bool Available();
        void PlayAd();
            
        void OnResume();
        void OnPause();
            
        bool HandleBackKey();

        void ShowInterstitial();

        event Action AdvertisingStarted;
        event Action AdvertisingCompleted;
        event Action AdvertisingClosed;
    }
}
