/*
 * Counts how often each TriggerType fires, both for the current session in memory and across
 * sessions for the current user in a settings section. Increment takes a lock, raises the session
 * counter, then reads, raises and writes the user's stored value, and returns both as a
 * TriggerCounter. Session counts start at zero for every enum value on construction and again
 * whenever ResetSession runs. User counts live in a section named TC plus UserInfoHolder.UserId,
 * so each user id gets its own section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MetroLog;
using BelviRen.Social.Services;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;

namespace BelviRen.Common.PersonalOffers
{
    public class TriggerCounters
    {
        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("TriggerCounters");

        private const string TriggerCountersSection = "TC";

        private readonly object _syncLock = new object();
        private readonly ISettingsStore _settingsStore;
        private IDictionary<TriggerType, int> _sessionCounters;

        public TriggerCounters(ISettingsStore settingsStore)
        {
            _settingsStore = settingsStore;
            ResetSession();
        }

        public void ResetSession()
        {
            lock (_syncLock)
            {
                _sessionCounters = Enum.GetValues(typeof (TriggerType))
                                       .Cast<TriggerType>()
                                       .ToDictionary(type => type, type => 0);
            }
        }

        public TriggerCounter Increment(TriggerType type)
        {
            lock (_syncLock)
            {
                // The dictionary holds every defined enum value, so this lookup fails only for a
                // value cast from outside the enum, which throws KeyNotFoundException.
                var sessionValue = _sessionCounters[type] + 1;
                _sessionCounters[type] = sessionValue;
                var userValue = IncreaseUserCounterForTrigger(type, sessionValue);

                return new TriggerCounter(sessionValue, userValue);
            }
        }

        /// <summary>
        /// Returns the user's new total. Example: session count 3 and stored text 7 writes and
        /// returns 8; a missing key or unparsable text writes 3 and returns 3. On any exception the
        /// error is logged, the whole section is removed, and result is returned as it stood: the
        /// session count, unless parsing had already succeeded.
        /// </summary>
        private int IncreaseUserCounterForTrigger(TriggerType type, int fallbackValue)
        {
            int result = fallbackValue;
            var sectionName = TriggerCountersSection + UserInfoHolder.UserId;
            var section = _settingsStore.GetOrAddSection(sectionName);

            try
            {
                using (var editor = section.GetEditor())
                {
                    var key = type.ToString();
                    if (editor.KeyExists(key))
                    {
                        var currentValue = editor.Get(key);

                        int valueToInt;
                        if (int.TryParse(currentValue, out valueToInt))
                        {
                            result = valueToInt + 1;
                            editor.Set(key, result.ToString());
                        }
                        else
                        {
                            editor.Set(key, fallbackValue.ToString());
                        }
                    }
                    else
                        editor.Set(key, fallbackValue.ToString());
                }
            }
            catch (Exception exception)
            {
                Log.Error("Exception during updating trigger counters for personal offers", exception);
                _settingsStore.RemoveSectionSafe(sectionName);
            }

            return result;
        }
    }
}
