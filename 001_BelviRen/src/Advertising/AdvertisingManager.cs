/*
 * Gathers registered ad providers behind one object and re-raises their started, completed and
 * closed events as its own. Providers are kept in registration order. ApplyConfig supplies a
 * priority list of 1-based positions into that list, and IsAdAvailable and PlayAd walk it to find
 * the first available provider. Lifecycle calls, back-key handling and interstitials go straight
 * to the providers in list order. Init only wires providers registered before it runs, and
 * ApplyConfig must run before any availability or play call.
 */
using System;
using System.Collections.Generic;

using BelviRen;

namespace BelviRen.Advertising {
    public class AdvertisingManager
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised with no subscribers and no
        /// null check.
        /// </summary>
        public event Action AdvertisingStarted = () => { };
        public event Action AdvertisingCompleted = () => { };
        public event Action AdvertisingClosed = () => { };

        private int[] _providerIndexes;
        private readonly List<IAdvertisingProvider> _providers = new List<IAdvertisingProvider>();

        public void ApplyConfig(int[] advertisingProviders)
        {
            _providerIndexes = advertisingProviders;
        }

        public void Init()
        {
            foreach (var provider in _providers)
            {
                provider.Init();

                // The forwarding lambdas read the manager's events when a provider raises them, so
                // handlers added to the manager after Init still receive provider events.
                provider.AdvertisingCompleted += () => { AdvertisingCompleted(); };
                provider.AdvertisingClosed += () => { AdvertisingClosed(); };
                provider.AdvertisingStarted += () => { AdvertisingStarted(); };
            }
        }

        public bool HandleBackKey()
        {
            foreach (var provider in _providers)
            {
                // Stops at the first provider that consumes the key, and later providers are not
                // asked.
                if (provider.HandleBackKey())
                {
                    return true;
                }
            }

            return false;
        }

        public void OnResume()
        {
            foreach (var provider in _providers)
            {
                provider.OnResume();
            }
        }

        public void OnPause()
        {
            foreach (var provider in _providers)
            {
                provider.OnPause();
            }
        }

        public bool IsAnyProviderRegistered()
        {
            return _providers.Count > 0;
        }

        public bool IsAdAvailable()
        {
            foreach (var index in _providerIndexes)
            {
                // Config positions are 1-based. With indexes {2, 1} and providers [A, B], B is
                // checked first, then A. An index of 3 is skipped because 2 is not below Count 2.
                var realIndex = index - 1;

                if (realIndex < _providers.Count)
                {
                    var provider = _providers[realIndex];

                    if (provider.Available())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool PlayAd()
        {
            foreach (var index in _providerIndexes)
            {
                var realIndex = index - 1;

                if (realIndex < _providers.Count)
                {
                    var provider = _providers[realIndex];

                    if (provider.Available())
                    {
                        PlayInternal(_providers[realIndex]);
                        return true;
                    }
                }
            }

            return false;
        }

        public void ShowInterstitial()
        {
            // Unlike PlayAd, this uses no availability check or priority list, and every
            // registered provider is asked.
            foreach (var provider in _providers)
            {
                provider.ShowInterstitial();
            }
        }

        private void PlayInternal(IAdvertisingProvider provider)
        {
            if (provider != null)
            {
                provider.PlayAd();
            }
        }

        public void Register(IAdvertisingProvider provider)
        {
            // Duplicate registrations are ignored, so each provider holds a single position.
            if (!_providers.Contains(provider))
            {
                _providers.Add(provider);
            }
        }

        public void UnRegister(IAdvertisingProvider provider)
        {
            // Removing a provider shifts later providers down one position, so the configured
            // indexes then point at different providers.
            if (_providers.Contains(provider))
            {
                _providers.Remove(provider);
            }
        }
    }
}
