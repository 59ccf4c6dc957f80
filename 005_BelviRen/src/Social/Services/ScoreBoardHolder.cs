/*
 * Holds the scoreboard's social data: a friends list stored as JSON in the "Friends" file of the
 * "Configs" store, the previous scoreboard kept only in memory, and bots kept on the user's
 * profile. The constructor loads friends from the file. SetFriends replaces and saves the list and
 * marks the holder dirty, and Update then raises ScoreBoardChanged once. UpdateModels raises the
 * event at once. ResetBots builds bots from the game config only when the profile has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Common;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Game.Dto;
using GameConfig = BelviRen.Play.GameConfig;

namespace BelviRen.Social.Services
{
    /// <summary>
    /// Bundles the previous scoreboard with the next reset time and a current time value.
    /// </summary>
    public class ScoreBoardModel
    {
        public PreviousScoreboard ScoreBoard;
        public DateTime NextResetTime;
        public DateTime CurrentTime;
    }    
        
    public class ScoreBoardHolder: IScoreBoardHolder
    {
        /// <summary>
        /// The empty handler lets Update and UpdateModels raise the event with no subscribers
        /// without a null check.
        /// </summary>
        public event Action ScoreBoardChanged = () =>{};



        public ScoreBoardHolder(IUserInfoHolder userInfoHolder, 
                                ConfigManager configManager, 
                                IJsonSerializer serializer,
                                ConfigProvider configProvider)
		{
			// The holder keeps the Profile object it gets here and reads and writes bots on that
			// object.
			_profile = userInfoHolder.Profile;
			_serializer = serializer;
			
			var store = configManager.GetConfigFileStore(ConfigStoreName);
			
			_friendsStore = store.GetOrAddConfigFile(FriendsStoreName);

			_gameConfig = configProvider.Get<GameConfig> (KnownConfigs.Config.GetDescription ());
			
			LoadFromStore();
		}

        public IReadOnlyList<User> GetFriends()
        {
            // If the load in the constructor threw, this is null until SetFriends is called.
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
        
        public void SetFriends(IEnumerable<User> friends)
        {
            // A null argument clears the friends list instead of throwing.
            if (friends==null)
            {
                friends = new List<User>();
            }
            // ToList builds a new list, so later changes to the caller's sequence do not reach the
            // stored friends.
            _friends = friends.ToList();
            SaveFriendsToStore();
            _dirty = true;
        }

        public void Update()
        {
            if (_dirty)
            {
                ScoreBoardChanged();
                _dirty = false;
            }
        }

        /// <summary>
        /// The event is raised whether or not the holder is dirty, and the dirty flag is left
        /// unchanged.
        /// </summary>
        public void UpdateModels() {
            ScoreBoardChanged();
        }

        public void SetPreviousScoreBoard(ScoreBoardModel scoreboard)
        {
            _previousScoreBoard = scoreboard;
        }

        public void SetBots(IEnumerable<Bot> bots)
        {
            // ToList throws on a null sequence, so SetBots cannot set the bots to null.
            _profile.Bots = bots.ToList();
        }

        public void ResetBots()
        {
            // Any existing list, even an empty one, keeps ResetBots from creating bots.
            if (_profile.Bots != null)
                return;

            // The number of names sets the bot count, and StartLevel and StartScore are read at
            // the same index, so each must be at least as long as Names.
            var totalBots = _gameConfig.BotParams.Names.Length;
            
            var bots = new Bot[totalBots];

            for (var i = 0; i < totalBots; i++)
            {
                // Ids start at 1, so three names give bots 1, 2 and 3, and each bot's
                // HighScoreEver starts equal to its starting score.
                var newBot = new Bot
                {
                    Id = i + 1,
                    Name = _gameConfig.BotParams.Names[i],
                    Level = _gameConfig.BotParams.StartLevel[i],
                    Score = _gameConfig.BotParams.StartScore[i],
                    HighScoreEver = _gameConfig.BotParams.StartScore[i]
                };

                bots[i] = newBot;
            }


            SetBots(bots);
        } 

        private void LoadFromStore()
        {
            try
            {
                using (var editor = _friendsStore.GetEditor())
                {
                    _friends = _serializer.Deserialize<List<User>>(editor.Data);
                }
                // Empty or null data becomes an empty list; an exception skips this step and
                // leaves _friends as it was.
                if (_friends == null)
                {
                    _friends = new List<User>();
                }
            }
            catch 
            {
            }
        }

        private void SaveFriendsToStore()
        {
            try
            {
                using (var editor = _friendsStore.GetEditor())
                {
                    // Save failures are ignored, so SetFriends still keeps the new list in memory
                    // and marks the holder dirty.
                    editor.Data = _serializer.Serialize(_friends);
                }
            }
            catch 
            {
            }
        }

        private bool _dirty;
        private readonly IJsonSerializer _serializer;
        private const string ConfigStoreName = "Configs";
        private const string FriendsStoreName = "Friends";
        private readonly ConfigFile _friendsStore;
        private List<User> _friends;
        private ScoreBoardModel _previousScoreBoard;
        

        private readonly Profile _profile;
        private readonly GameConfig _gameConfig;
    }
}
