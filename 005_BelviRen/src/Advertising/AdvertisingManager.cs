/*
 * Keeps a list of ad providers and presents them as one. Register adds providers, ApplyConfig sets
 * their priority order, and Init starts each provider and forwards its events through this class's
 * own events. IsAdAvailable and PlayAd walk the configured order and use the first provider that
 * reports an ad. Back key, pause, resume and interstitial calls go to the registered providers in
 * the order they were registered. Register must come before Init, because only providers already
 * in the list are started and wired.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Advertising
{
    public class AdvertisingManager
    {
        /// <summary>
        /// One-based positions into _providers, in priority order. ApplyConfig sets them and
        /// IsAdAvailable and PlayAd read them, so ApplyConfig must run before either.
        /// </summary>
        private int[] _providerIndexes;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised with no subscribers and
        /// without a null check.
        /// </summary>
        public event Action AdvertisingStarted = () => { };
        public event Action<IAdvertisingProvider> AdvertisingCompleted = delegate { };
        public event Action AdvertisingClosed = () => { };
        public event Action InterstitialClosed = () => { };
        public event Action InterstitialShow = () => { };
        public event Action<string> AdvertisingFailed = delegate { };
        
        private readonly List<IAdvertisingProvider> _providers = new List<IAdvertisingProvider>();

        public AdvertisingManager()
        {
        }

        public void ApplyConfig(int[] advertisingProviders)
        {
            _providerIndexes = advertisingProviders;
        }
        public void Init()
        {
            foreach (IAdvertisingProvider provider in _providers)
            {
                // Per-iteration copy captured by the lambda, so each forwarded
                // AdvertisingCompleted names the provider that raised it.
                IAdvertisingProvider tempProvider = provider;
                provider.Init();
                provider.AdvertisingCompleted += () => AdvertisingCompleted(tempProvider);
                provider.AdvertisingClosed += () => AdvertisingClosed();
                provider.AdvertisingStarted += () => AdvertisingStarted();
                provider.InterstitialClosed += () => InterstitialClosed();
                provider.InterstitialShow += () => InterstitialShow();
            }
        }

        public bool HandleBackKey()
        {
            foreach (IAdvertisingProvider provider in _providers)
            {
                // The loop stops at the first provider that handles the key, so later providers
                // are not asked.
                if (provider.HandleBackKey())
                {
                    return true;
                }
            }

            return false;

        }

        public void OnResume()
        {
            foreach (IAdvertisingProvider provider in _providers)
            {
                provider.OnResume();
            }
        }

        public void OnPause()
        {
            foreach (IAdvertisingProvider provider in _providers)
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
            foreach (int index in _providerIndexes)
            {
                // Config values are one-based: with config [2, 1], _providers[1] is tried before
                // _providers[0], and values above the provider count are skipped.
                int providerIndex = index - 1;
                if (providerIndex < _providers.Count)
                {
                    var provider = _providers[providerIndex];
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
            try
            {
                foreach (int index in _providerIndexes)
                {
                    int providerIndex = index - 1;
                    if (providerIndex < _providers.Count)
                    {
                        var provider = _providers[providerIndex];
                        if (provider.Available())
                        {
                            PlayInternal(_providers[providerIndex]);
                            return true;
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
                // Subscribers get the message first, then the exception is rethrown so the caller
                // still sees the failure.
                AdvertisingFailed(e.Message);
                throw;
            }
            
            // Reached when no configured provider reports an available ad, including when the
            // config is empty.
            return false;
        }

        /// <summary>
        /// Goes to every registered provider, not only the configured ones, and does not check
        /// availability first.
        /// </summary>
        public void ShowInterstitial()
        {
            foreach (IAdvertisingProvider provider in _providers)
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

        /// <summary>
        /// Duplicates are ignored, so one Init starts and wires each provider at most once.
        /// </summary>
        public void Register(IAdvertisingProvider provider)
        {
            if (!_providers.Contains(provider))
            {
                _providers.Add(provider);
            }
        }

        public void UnRegister(IAdvertisingProvider provider)
        {
            if (_providers.Contains(provider))
            {
                _providers.Remove(provider);
            }
        }
    }
}
