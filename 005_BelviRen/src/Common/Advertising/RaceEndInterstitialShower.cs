/*
 * Counts finished races and asks the advertising manager for an interstitial each time the count
 * reaches a configured threshold, then starts counting again from zero.
 */
using BelviRen.Advertising;
using BelviRen.Network.Utils;

namespace BelviRen.Common.Advertising
{
    public class RaceEndInterstitialShower
    {
        private readonly AdvertisingManager _advertisingManager;
        private int _raceCount;
        private readonly int _interstitialRacesDelay;

        public RaceEndInterstitialShower(ConfigProvider configProvider, AdvertisingManager advertisingManager)
        {
            int? racesCount = configProvider.Get<BelviRen.Play.GameConfig>(KnownConfigs.Config.GetDescription()).InterstitialShowAfterNumberOfRaces;

            // A missing config value falls back to 3, so the ad shows on calls 3, 6, 9 and so on.
            _interstitialRacesDelay = racesCount ?? 3;
            _advertisingManager = advertisingManager;
        }

        public void ShowInterstitial()
        {
            // A threshold of 0 turns ads off; the counter is not advanced either.
            if (_interstitialRacesDelay == 0)
            {
                return;
            }

            _raceCount++;
            if (_raceCount < _interstitialRacesDelay)
            {
                return;
            }

            _advertisingManager.ShowInterstitial();
            _raceCount = 0;
        }
    }
}
