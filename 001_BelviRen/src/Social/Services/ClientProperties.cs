/*
 * Holds the client configuration as a lock-guarded dictionary of strings, plus a static catalogue
 * of the property keys the client looks up in it. UpdateProperties replaces the whole set with the
 * incoming list: keys missing from the list are dropped, and the rest are added or overwritten.
 * PropertyChanged is raised only for keys that already existed and now have a different value, and
 * PropertiesUpdated follows once. Readers use KeyExists, the indexer or the Get overloads, and
 * typed values are converted from the stored string on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Social.Services {
    public static class Properties {
        public static class Sharing
        {
            /// <summary>
            /// Builds the four key names for one sharing scenario by adding a suffix to a base
            /// name. For example, the base "sharing.dailyBonus" yields
            /// "sharing.dailyBonus.actionName", "sharing.dailyBonus.objectParamName",
            /// "sharing.dailyBonus.objectJson" and "sharing.dailyBonus.giftCount".
            /// </summary>
            public class SharingConfig {
				public SharingConfig(string baseName) {
					ActionName = baseName + ".actionName";
					ObjectParamName = baseName + ".objectParamName";
					ObjectJson = baseName + ".objectJson";
					GiftCount = baseName + ".giftCount";
                }

                public string ActionName { get; private set; }
                public string ObjectParamName { get; private set; }
                public string ObjectJson { get; private set; }
                public string GiftCount { get; private set; }
            }

            public static class DeepLinking
            {
                public const string AndroidPackage = "sharing.deepLinking.androidPackage";
            }

            public const string CommonJson = "sharing.commonJson";

            /// <summary>
            /// Each access builds a new instance, but the key strings are the same every time.
            /// </summary>
            public static SharingConfig DailyBonus { get { return new SharingConfig("sharing.dailyBonus");  } }
            public static SharingConfig LevelUp { get { return new SharingConfig("sharing.levelUp"); } }

            /// <summary>
            /// The machine id is appended with no separator, so id "7" gives the base
            /// "sharing.bonusGame7" and keys such as "sharing.bonusGame7.objectJson".
            /// </summary>
            public static SharingConfig BonusGame(string machineId) { return new SharingConfig("sharing.bonusGame" + machineId); }

            public static SharingConfig FreeSpins(string machineId) { return new SharingConfig("sharing.freeSpins" + machineId); }
        }

        public static class Application
        {
            public static class StoreIds
            {
                public const string IPhone = "application.storeids.iphone";
                public const string IPad = "application.storeids.ipad";
                public const string Android = "application.storeids.android";
            }
        }

        public const string ShowForcedUpgrade = "showForcedUpgrade";

        public static class ClientEvents
        {
            public const string Enabled = "eventLogging.enabled";
            public const string Url = "eventLogging.url";
            public const string Scheme = "eventLogging.scheme";
            public const string TimeRate = "eventLogging.timeRate";
            public const string BufferSize = "eventLogging.bufferSize";
        }

        public static class Features
        {
             public static class Inapps
             {
                 public const string Enabled = "features.inapps.enabled";
             }


            public static class BigWin
            {
                public const string Enabled = "features.bigWin.enabled";
            }

            public static class PersonalOffers
            {
                public const string Enabled = "features.personalOffers.enabled";
            }

            public static class RateUs
            {
                public const string Enabled = "features.rateUs.enabled";
            }

            public static class DailyBonus {
				public const string Enabled = "features.dailyBonus.enabled";
			}

			public static class SocialGifts {
				public const string Enabled = "features.socialGifts.enabled";
            }

            public static class Contests
            {
                public const string Enabled = "features.contests.enabled";
            }
        }

        public static class Support
        {
            public const string Url = "support.url";
            public const string Terms = "support.terms";
            public const string Policy = "support.policy";
            public const string Website = "support.website";
        }

        public static class Maintenance
        {
            public const string Enabled = "maintenance.enabled";
        }

        public static class RateUs {
			public const string TimeToRemindAfterRate = "rateUs.timeToRemindAfterRate";
			public const string TimeToRemindAfterClose = "rateUs.timeToRemindAfterClose";
		}

        public static class Server
        {
            public enum Urls
            {
                [Description("server.urls.authorization")]
                Authorization,
                [Description("server.urls.user")]
                User,
                [Description("server.urls.bonus")]
                Bonus,
                [Description("server.urls.game")]
                Game,
                [Description("server.urls.gameFeatures")]
                GameFeatures,
                [Description("server.urls.contests")]
                Contests,
                [Description("server.urls.gift")]
                Gift,
                [Description("server.urls.inapp")]
                InApp,
                [Description("server.urls.payment")]
                Payment,
                [Description("server.urls.push")]
                Push,
                [Description("server.urls.slots")]
                Slots
            }
        }
    }

    public class ClientProperties : IClientProperties
    {
        /// <summary>
        /// Every read and write takes a lock on this dictionary, so an update on one thread and
        /// reads on another do not interleave.
        /// </summary>
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public void UpdateProperties(List<ClientConfigProperty> properties)
        {
            // A null list is treated as empty, which removes every stored property.
            properties = properties ?? new List<ClientConfigProperty>();

            // Each tuple holds the key, the old value and the new value. The tuples are collected
            // under the lock and raised after it is released, so handlers run without holding the
            // lock.
            var changes = new List<Tuple<string, string, string>>();

            lock (_properties)
            {
                // Keys are collected first and removed in a second loop, because a Dictionary
                // cannot be changed while its Keys collection is being enumerated.
                var toRemove = new List<string>();

                // remoteKeys is a List, so each Contains call scans it linearly, and the cost
                // grows with the old key count times the new key count.
                var remoteKeys = properties.Select(p => p.Key).ToList();

                // remove old keys
                foreach (var key in _properties.Keys)
                {
                    if (!remoteKeys.Contains(key))
                    {
                        toRemove.Add(key);
                    }
                }
                foreach (var key in toRemove)
                {
                    _properties.Remove(key);
                }
                // end remove old keys

                // update values which exist or set new
                foreach (var p in properties)
                {
                    // Newly added keys and removed keys raise no PropertyChanged; only an existing
                    // key with a different value does. If the list repeats a key, later entries
                    // win, and each step that changes the value is reported.
                    if (_properties.ContainsKey(p.Key) && _properties[p.Key] != p.Value)
                    {
                        changes.Add(new Tuple<string, string, string>(p.Key, _properties[p.Key], p.Value));
                    }
                    _properties[p.Key] = p.Value;
                }
                // end update
            }

            foreach (var tuple in changes)
                PropertyChanged(tuple.Item1, tuple.Item2, tuple.Item3);
            // Raised after every update, even one that changed nothing.
            PropertiesUpdated();
        }

        /// <summary>
        /// Both events start with an empty delegate, so they are invoked without null checks.
        /// </summary>
        public event Action<string, string, string> PropertyChanged = delegate { };

        /// <summary>
        /// Raised after each update of the whole set, once the changes are reported.
        /// </summary>
        public event Action PropertiesUpdated = delegate { };

        /// <summary>
        /// Returns def both when the key is missing and when Get&lt;T&gt; throws for the stored
        /// value. The existence check and the read take the lock separately, so a key removed
        /// between them also ends in the catch and returns def.
        /// </summary>
        public T Get<T>(string key, T def) {
            if (!KeyExists(key)) {
				return def;
            }

            try
            {
                return Get<T>(key);
            } catch (Exception) {
				return def;
			}
        }

        public bool KeyExists(string key)
        {
            lock (_properties)
            {
                return _properties.ContainsKey(key);
            }
        }

        public string this[string key] {
			get {
				lock (_properties) {
					// A missing key makes the dictionary throw KeyNotFoundException; Get<T>(key,
					// def) is the read that tolerates a missing key.
					return _properties[key];
                }
			}    
        }

        public string Get(string key) {
            return this[key];
        }

        public T Get<T>(string key)
        {
            string value;
            T toReturn;
            lock (_properties)
            {
                value = _properties[key];        
                // Conversion runs inside the lock. A missing key or a failed conversion propagates
                // to the caller here; the two-argument overload catches both.
                toReturn = Diff.ConvertString<T>(value);
            }
            return toReturn;
        }
    }
}
