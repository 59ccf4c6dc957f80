/*
 * Stores per-friend social state in two settings stores, with one section per escaped social id.
 * The rival store holds a rival state, a state counter and a bragged flag. The lives store holds
 * the Unix time a life was last sent. Getters return defaults for a missing section or key and do
 * not create it. UpdateRewards rebuilds the rival store from a server string: it removes every
 * rival section, then applies the overtaken, prize and bragged entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Logging;
using BelviRen.Social.Network.Api.Authentication.Dto;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Network.Api.Profile.Dto;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;
using BelviRen.Utils;
using System.Linq;

namespace BelviRen.Social.Services
{
    public class ScoreBoardSocialInfo : IScoreBoardSocialInfo
    {
        private const string StateKey = "state";
        private const string StateCountKey = "count";
        private const string GiftDateKey = "giftDate";
        private const string BraggedKey = "bragged";

        private const string LifesStoreName = "LifesScoreboardInfo";
        private const string RivalStoreName = "RivalsScoreboardInfo";

        protected readonly ISettingsStore LifesStore;
        protected readonly ISettingsStore RivalStore;
        private readonly ISilentCrashTracker _silentCrashTracker;

        public ScoreBoardSocialInfo(ISettingsManager settingsManager, ISilentCrashTracker silentCrashTracker)
        {
            _silentCrashTracker = silentCrashTracker;
            LifesStore = settingsManager.GetSettingsStore(LifesStoreName);
            RivalStore = settingsManager.GetSettingsStore(RivalStoreName);
        }

        public void RemoveSection(string socialId)
        {
            // Every public method escapes the id in the same way, so the section names written and
            // read match.
            socialId = socialId.EscapeBase64();

            if (RivalStore.SectionExists(socialId))
            {
                RivalStore.RemoveSection(socialId);
            }
        }

        public Rival.State GetRivalState(string socialId)
        {
            socialId = socialId.EscapeBase64();

            if (!RivalStore.SectionExists(socialId))
            {
                return Rival.State.Hunt;
            }

            ISettingsSection section = RivalStore.GetSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
            {
                if (!editor.KeyExists(StateKey))
                {
                    return Rival.State.Hunt;
                }

                return editor.Get<Rival.State>(StateKey);
            }
        }

        public Rival.BraggedState GetBraggedState(string socialId)
        {
            socialId = socialId.EscapeBase64();

            if (!RivalStore.SectionExists(socialId))
            {
                return Rival.BraggedState.NotBragged;
            }

            ISettingsSection section = RivalStore.GetSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
            {
                if (!editor.KeyExists(BraggedKey))
                {
                    return Rival.BraggedState.NotBragged;
                }

                return editor.Get<Rival.BraggedState>(BraggedKey);
            }
        }

        public int GetRivalStateCount(string socialId)
        {
            socialId = socialId.EscapeBase64();

            if (!RivalStore.SectionExists(socialId))
            {
                return 0;
            }

            ISettingsSection section = RivalStore.GetSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
            {
                if (!editor.KeyExists(StateCountKey))
                {
                    // A section without a count key reads as 1, but a missing section reads as 0.
                    return 1;
                }

                return editor.Get<int>(StateCountKey);
            }
        }

        public void SetRivalStateCount(string socialId, int value)
        {
            socialId = socialId.EscapeBase64();

            ISettingsSection section = RivalStore.GetOrAddSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
            {
                if (editor.KeyExists(StateCountKey))
                {
                    editor.DeleteKey(StateCountKey);
                }

                editor.Set(StateCountKey, value);
            }
        }

        public void SetRivalState(string socialId, Rival.State value)
        {
            socialId = socialId.EscapeBase64();

            ISettingsSection section = RivalStore.GetOrAddSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
            {
                // Each call adds one to the stored count, starting from 0, so the first state set
                // on a fresh section gives 1 and two calls give 2.
                int count = 0;
                if (editor.KeyExists(StateCountKey))
                {
                    count = editor.Get<int>(StateCountKey);
                }
                editor.Set(StateCountKey, ++count);
                editor.Set(StateKey, value);
            }
        }

        public void SetBraggedState(string socialId, Rival.BraggedState value)
        {
            socialId = socialId.EscapeBase64();

            ISettingsSection section = RivalStore.GetOrAddSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
            {
                editor.Set(BraggedKey, value);
            }
        }

        public long GetLifeSendTime(string socialId)
        {
            socialId = socialId.EscapeBase64();

            if (!LifesStore.SectionExists(socialId))
            {
                return DateTime.MinValue.DateTimeToUnixTimestamp();
            }

            // If reading fails, the exception goes to the crash tracker, the key is removed and
            // the minimum time is returned, so the next read starts over.
            try
            {
                ISettingsSection section = LifesStore.GetSection(socialId);

                using (ISectionEditor editor = section.GetEditor())
                {
                    if (!editor.KeyExists(GiftDateKey))
                    {
                        return DateTime.MinValue.DateTimeToUnixTimestamp();
                    }

                    return editor.Get<long>(GiftDateKey);
                }
            }
            catch (Exception e)
            {
                _silentCrashTracker.TrackException(e);
            }

            // socialId is already escaped at this point, and TryRemoveKey uses it as it is.
            TryRemoveKey(socialId, GiftDateKey);

            return DateTime.MinValue.DateTimeToUnixTimestamp();
        }

        /// <summary>
        /// Expects an escaped id whose section exists in the lives store.
        /// </summary>
        private void TryRemoveKey(string socialId, string key)
        {
            ISettingsSection section = LifesStore.GetSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
            {
                if (!editor.KeyExists(key))
                {
                    return;
                }

                editor.DeleteKey(key);
            }
        }

        public void TrackSendLife(string socialId)
        {
            socialId = socialId.EscapeBase64();

            ISettingsSection section = LifesStore.GetOrAddSection(socialId);

            using (ISectionEditor editor = section.GetEditor())
                editor.Set(GiftDateKey, DateTime.Now.DateTimeToUnixTimestamp());
        }

        public void UpdateRewards(string data)
        {
            if (data == null)
            {
                return;
            }

            var rewardData = JsonConvert.DeserializeObject<RewardData>(data);

            // Every rival section is removed first, counts and bragged flags included. Ids missing
            // from the new data then read as Hunt, count 0 and NotBragged.
            CleanRivals();

            if (rewardData.Overtaken != null)
            {
                foreach (var o in rewardData.Overtaken)
                {
                    // On the fresh section SetRivalState sets the count to 1, and the next call
                    // sets it to 0, so a collected rival ends with count 0.
                    SetRivalState(o.Key, Rival.State.Collected);
                    SetRivalStateCount(o.Key, 0);
                }
            }

            if (rewardData.Prizes != null)
            {
                foreach (var p in rewardData.Prizes)
                {
                    // A prize entry with value 3 ends with the state Overtaken and the count 3.
                    SetRivalState(p.Key, Rival.State.Overtaken);
                    SetRivalStateCount(p.Key, p.Value);
                }
            }

            if (rewardData.Bragged != null)
            {
                // This runs after both state loops, so an id can be bragged and also collected or
                // overtaken.
                foreach (var b in rewardData.Bragged)
                {
                    SetBraggedState(b.Key, Rival.BraggedState.Bragged);
                }
            }
        }

        /// <summary>
        /// The names returned are the escaped ids, not the ids as the callers passed them in.
        /// </summary>
        public List<string> GetRivals()
        {
            List<ISettingsSection> sections = RivalStore.GetSections().ToList();
            
            return sections.Select(s => s.Name).ToList();
        }

        public void CleanRivals()
        {
            // The sections are copied into a list first, so the store is not enumerated while
            // sections are removed.
            List<ISettingsSection> sections = RivalStore.GetSections().ToList();

            foreach (ISettingsSection section in sections)
            {
                RivalStore.RemoveSection(section.Name);
            }
        }
    }
}
