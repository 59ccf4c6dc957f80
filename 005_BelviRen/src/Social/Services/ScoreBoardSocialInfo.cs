/*
 * Keeps per-friend scoreboard flags in two settings stores. Rival state, state count and bragged
 * state go in "RivalsScoreboardInfo", and the last life-gift time goes in "LifesScoreboardInfo".
 * Each friend gets a section named after the friend's social id with EscapeBase64 applied. Getters
 * return defaults when a section or key is absent. UpdateRewards rebuilds the whole rival store
 * from server JSON, and CollectRivalReward records one collected reward and raises
 * RivalRewardCollected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BelviRen.Common.Portable.Social.Analytics;
using static BelviRen.Common.Rival;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Social.Services
{
    public class ScoreBoardSocialInfo : IScoreBoardSocialInfo
    {
        private readonly ISilentCrashTracker _silentCrashTracker;
        /// <summary>
        /// Key names inside a friend's section; section names are the escaped social ids.
        /// </summary>
        private const string StateKey = "state";
        private const string StateCountKey = "count";        
        private const string GiftDateKey = "giftDate";
        private const string BraggedKey = "bragged";
        private const string LifesStoreName = "LifesScoreboardInfo";
        private const string RivalStoreName = "RivalsScoreboardInfo";
        protected readonly ISettingsStore LifesStore;
        protected readonly ISettingsStore RivalStore;
        public ScoreBoardSocialInfo(ISettingsManager settingsManager, ISilentCrashTracker silentCrashTracker)
        {
            _silentCrashTracker = silentCrashTracker;
            LifesStore = settingsManager.GetSettingsStore(LifesStoreName);
            RivalStore = settingsManager.GetSettingsStore(RivalStoreName);
        }

        /// <summary>
        /// Removes only the rival section; any life-gift data for the same friend stays in
        /// LifesStore.
        /// </summary>
        public void RemoveSection(string socialId)
        {
            socialId = socialId.EscapeBase64();
            if (RivalStore.SectionExists(socialId))
            {
                RivalStore.RemoveSection(socialId);
            }
        }

        /// <summary>
        /// A friend with no section, or with a section but no state key, is reported as Hunt.
        /// </summary>
        public State GetRivalState(string socialId)
        {
            socialId = socialId.EscapeBase64();
            if (!RivalStore.SectionExists(socialId))
            {
                return State.Hunt;
            }

            var sectionParams = RivalStore.GetSection(socialId);
            using (var editor = sectionParams.GetEditor())
            {
                if (!editor.KeyExists(StateKey))
                {
                    return State.Hunt;
                }
                return editor.Get<State>(StateKey);
            }
        }

        public BraggedState GetBraggedState(string socialId)
        {
            socialId = socialId.EscapeBase64();
            if (!RivalStore.SectionExists(socialId))
            {
                return BraggedState.NotBragged;
            }
            
            var sectionParams = RivalStore.GetSection(socialId);
            using (var editor = sectionParams.GetEditor())
            {
                if (!editor.KeyExists(BraggedKey))
                {
                    return BraggedState.NotBragged;
                }
                return editor.Get<BraggedState>(BraggedKey);
            }
        }

        /// <summary>
        /// With no section this returns 0, but with a section and no count key it returns 1, so the
        /// two cases differ.
        /// </summary>
        public int GetRivalStateCount(string socialId)
        {
            socialId = socialId.EscapeBase64();
            if (!RivalStore.SectionExists(socialId))
            {
                return 0;
            }

            var sectionParams = RivalStore.GetSection(socialId);
            using (var editor = sectionParams.GetEditor())
            {
                if (!editor.KeyExists(StateCountKey))
                {
                    return 1;
                }
                return editor.Get<int>(StateCountKey);
            }            
        }

        /// <summary>
        /// Overwrites the count, creating the section if needed; this replaces whatever
        /// SetRivalState incremented.
        /// </summary>
        public void SetRivalStateCount(string socialId, int value)
        {
            socialId = socialId.EscapeBase64();
            var sectionParams = RivalStore.GetOrAddSection(socialId);           
            using (var editor = sectionParams.GetEditor())
            {
                if (editor.KeyExists(StateCountKey))
                {
                    editor.DeleteKey(StateCountKey);
                }
                editor.Set(StateCountKey, value);
            }            
        }

        /// <summary>
        /// Each call raises the stored count by one: absent becomes 1, and 2 becomes 3.
        /// </summary>
        public void SetRivalState(string socialId, State value)
        {
            socialId = socialId.EscapeBase64();
            var sectionParams = RivalStore.GetOrAddSection(socialId);
            using (var editor = sectionParams.GetEditor())
            {
                var count = 0;
                if (editor.KeyExists(StateCountKey))
                {
                    count = editor.Get<int>(StateCountKey);
                }
                editor.Set(StateCountKey, ++count);
                editor.Set(StateKey, value);
            }
        }

        public void SetBraggedState(string socialId, BraggedState value)
        {
            socialId = socialId.EscapeBase64();
            var sectionParams = RivalStore.GetOrAddSection(socialId);
            using (var editor = sectionParams.GetEditor())
            {
                editor.Set(BraggedKey, value);
            }
        }

        /// <summary>
        /// DateTime.MinValue converted to a Unix timestamp marks "no gift recorded", both when the
        /// data is missing and when it can't be read.
        /// </summary>
        public long GetLifeSendTime(string socialId)
        {
            socialId = socialId.EscapeBase64();
            if (!LifesStore.SectionExists(socialId))
            {
                return DateTimeEx.DateTimeToUnixTimestamp(DateTime.MinValue);
            }

            try
            {
                var sectionParams = LifesStore.GetSection(socialId);
                using (var editor = sectionParams.GetEditor())
                {
                    if (!editor.KeyExists(GiftDateKey))
                    {
                        return DateTimeEx.DateTimeToUnixTimestamp(DateTime.MinValue);
                    }                    
                    return editor.Get<long>(GiftDateKey);
                }
            }
            catch (Exception ex)
            {
                // A read failure is logged without rethrowing, then the bad key is dropped so the
                // next read finds no key.
                _silentCrashTracker.TrackException(ex);
            }
            // Reached only after an exception. socialId is already escaped here, and TryRemoveKey
            // must not escape it again.
            TryRemoveKey(socialId, GiftDateKey);
            return DateTimeEx.DateTimeToUnixTimestamp(DateTime.MinValue);
        }

        /// <summary>
        /// Expects an escaped id whose section exists, which GetLifeSendTime checks before calling.
        /// </summary>
        private void TryRemoveKey(string socialId, string key)
        {
            var sectionParams = LifesStore.GetSection(socialId);
            using (var editor = sectionParams.GetEditor())
            {
                if (editor.KeyExists(key))
                {
                    editor.DeleteKey(key);
                }
            }
        }

        public void TrackSendLife(string socialId)
        {
            socialId = socialId.EscapeBase64();
            var sectionParams = LifesStore.GetOrAddSection(socialId);
            using (var editor = sectionParams.GetEditor())
            {
                // Stores local time (DateTime.Now) as a Unix timestamp.
                editor.Set(GiftDateKey, DateTimeEx.DateTimeToUnixTimestamp(DateTime.Now));
            }
        }

        /// <summary>
        /// A null payload leaves everything as it was. Otherwise every rival section is wiped
        /// first, so friends absent from the JSON fall back to Hunt and NotBragged.
        /// </summary>
        public void UpdateRewards(string data)
        {
            if (data == null)
            {
                return;
            }

            var rewardData = JsonConvert.DeserializeObject<RewardData>(data);

            CleanRivals();

            if (rewardData.Overtaken != null)
            {
                foreach (var item in rewardData.Overtaken)
                {
                    SetRivalState(item.Key, State.Collected);
                    // SetRivalState has just raised the count by one, and this resets it to 0.
                    SetRivalStateCount(item.Key, 0);
                }                
            }

            if (rewardData.Prizes != null)
            {
                foreach (var item in rewardData.Prizes)
                {
                    SetRivalState(item.Key, State.Overtaken);
                    // The prize value replaces the count that SetRivalState incremented, so prize
                    // 3 stores count 3.
                    SetRivalStateCount(item.Key, item.Value);                    
                }                
            }

            if (rewardData.Bragged != null)
            {
                foreach (var item in rewardData.Bragged)
                {
                    // Runs after the rival states, which the wipe above has already cleared, so
                    // only friends listed here end up bragged.
                    SetBraggedState(item.Key, BraggedState.Bragged);
                }                
            }
        }

        /// <summary>
        /// The given count replaces the one SetRivalState incremented. The event fires after both
        /// writes.
        /// </summary>
        public void CollectRivalReward(string socialId, State state, int rivalStateCount)
        {
            SetRivalState(socialId, state);
            SetRivalStateCount(socialId, rivalStateCount);
            RivalRewardCollected();
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it needs no null check.
        /// </summary>
        public event Action RivalRewardCollected = () => { };
        public List<string> GetRivals()
        {
            // Returns section names, which are the escaped ids and not the raw social ids.
            var sections = RivalStore.GetSections().ToList();
            return sections.Select(s => s.Name).ToList();
        }

        public void CleanRivals()
        {
            // Copies the sections into a list first, so removing sections doesn't change the
            // collection being enumerated.
            var sections = RivalStore.GetSections().ToList();
            foreach (var settingsData in sections)
            {
                RivalStore.RemoveSection(settingsData.Name);
            }
        }

        public void CleanLives()
        {
            var sections = LifesStore.GetSections().ToList();
            foreach (var section in sections)
            {
                LifesStore.RemoveSection(section.Name);
            }
        }
    }
}
