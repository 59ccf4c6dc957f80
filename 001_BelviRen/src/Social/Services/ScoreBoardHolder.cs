/*
 * Holds scoreboard data for the social features: the friend list, the previous scoreboard, and the
 * bots stored on the user profile. Only the friend list is persisted, through the serializer into
 * one config file. It is loaded once in the constructor and rewritten on each SetFriends, which
 * then raises ScoreBoardChanged. The previous scoreboard stays only in memory, and the bots are
 * read from and written to the profile object taken in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Logging;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Authentication.Dto;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Network.Api.Profile.Dto;
using BelviRen.Social.Settings;
using BelviRen.Utils;

namespace BelviRen.Social.Services
{
    public class ScoreBoardHolder : IScoreBoardHolder
    {
        private const string ConfigStoreName = "Configs";
        private const string FriendsStoreName = "Friends";

        private readonly IJsonSerializer _serializer;
        private readonly ConfigFile _friendsStore;
        private List<User> _friends;
        private ScoreBoardModel _previousScoreBoard;
        private readonly Profile _profile;
        /// <summary>
        /// Starting with an empty delegate lets the event be raised without a null check.
        /// </summary>
        public event Action ScoreBoardChanged = delegate { };

        public ScoreBoardHolder(IUserInfoHolder userInfoHolder, ConfigManager configManager, IJsonSerializer serializer)
        {
            _profile = userInfoHolder.Profile;
            _serializer = serializer;

            var cfs = configManager.GetConfigFileStore(ConfigStoreName);
            _friendsStore = cfs.GetOrAddConfigFile(FriendsStoreName);

            LoadFromStore();
        }

        public IReadOnlyList<User> GetFriends()
        {
            return _friends;
        }

        public ScoreBoardModel GetPreviousScoreBoard()
        {
            return _previousScoreBoard;
        }

        public IReadOnlyList<Bot> GetBots()
        {
            return _profile.Bots;
        }

        /// <summary>
        /// A null argument is stored as an empty list. ToList makes a new list, so later changes to
        /// the caller's collection do not reach _friends.
        /// </summary>
        public void SetFriends(IEnumerable<User> friends)
        {
            if (friends == null)
            {
                friends = new List<User>();
            }

            _friends = friends.ToList();
            
            SaveFriendsToStore();
            
            ScoreBoardChanged();
        }

        public void SetPreviousScoreBoard(ScoreBoardModel scoreboard)
        {
            _previousScoreBoard = scoreboard;
        }

        public void SetBots(IEnumerable<Bot> bots)
        {
            // Replaces the profile's bot list with a new list; a null argument makes ToList throw.
            _profile.Bots = bots.ToList();
        }

        /// <summary>
        /// If reading throws, _friends stays null, and GetFriends returns null until SetFriends is
        /// called.
        /// </summary>
        private void LoadFromStore()
        {
            try
            {
                using (ConfigEditor editor = _friendsStore.GetEditor())
                    _friends = _serializer.Deserialize<List<User>>(editor.Data);

                if (_friends == null)
                {
                    _friends = new List<User>();
                }
            }
            catch
            {
                // cant read configs. not a big deal - just reload friends on next occation 
            }
        }

        private void SaveFriendsToStore()
        {
            try
            {
                using (ConfigEditor editor = _friendsStore.GetEditor())
                    editor.Data = _serializer.Serialize(_friends);
            }
            catch
            {
                // cant write configs. not a big deal 
            }
        }
    }
}
