/*
 * Holds the player's User record and Profile, loads both from the "Configs" store at construction,
 * and writes them back after changes. Server data arrives through UpdateProfile, SetProfile and
 * UpdateUserInfo, which copy the server's counters into Profile. GetUserInfo copies them back into
 * the User before it is handed out. Profile events and these updates only set a dirty flag. The
 * save and the ProfileChanged event happen in Update, so the data is written at most once per call
 * no matter how many changes came in.
 */
using System;
using Newtonsoft.Json;
using BelviRen.Common;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Utils;

namespace BelviRen.Social.Services
{
    public static class UserInfoDataKeys
    {
        public static string VehicleWonHighScore = "vehicleWonHighScore";
        public static string VehicleWonHighScoreShieldLevel = "vehicleWonHighScoreShieldLevel";
        public static string VehicleWonHighScoreMachineGun = "vehicleWonHighScoreMachineGun";
    }

    public class UserInfoHolder : IUserInfoHolder
    {
        /// <summary>
        /// Static, so it is shared by every instance; set by UpdateProfile and UpdateUserInfo.
        /// </summary>
        public static string UserId;
        private bool _dirty;
        private readonly IJsonSerializer _serializer;
        private readonly IAuthorizationHolder _authorizationHolder;
        private const string ConfigStoreName = "Configs";
        private const string UserStoreName = "UserInfo";
        private const string ProfileName = "Profile";
        private readonly ConfigFile _userStore;
        private readonly ConfigFilesStore _configFilesStore;
        private readonly DailyPrizeConfig _dailyConfig;
        private User _userInfo;
        private string _raceId;
        /// <summary>
        /// Taken from the latest GemsChanged and LivesChanged events before the next Update, then
        /// reset there; with several changes, the last flag wins.
        /// </summary>
        private bool _animateGems;
        private bool _animateLives;
        /// <summary>
        /// Holds int.MaxValue until a position is assigned.
        /// </summary>
        private int _scoreboardPosition = int.MaxValue;

        public UserInfoHolder(ConfigManager configManager, IJsonSerializer serializer, IAuthorizationHolder authorizationHolder, ConfigProvider configProvider)
        {
            _serializer = serializer;            
            _configFilesStore = configManager.GetConfigFileStore(ConfigStoreName);
            _userStore = _configFilesStore.GetOrAddConfigFile(UserStoreName);
            _dailyConfig = configProvider.Get<DailyPrizeConfig>(KnownConfigs.DailyPrize.GetDescription());
            _authorizationHolder = authorizationHolder;

            // LoadProfileFromStore always leaves Profile non-null, which the subscriptions below
            // need. After this point Profile is only changed in place (Merge, SetProfile), so
            // these handlers stay attached.
            LoadUserFromStore();
            LoadProfileFromStore();

            Profile.CoinsChanged += () =>
                {
                    _dirty = true;
                };
            Profile.GemsChanged += flag =>
                {
                    _dirty = true;
                    _animateGems = flag;
                };
            Profile.LivesChanged += flag =>
                {
                    _dirty = true;
                    _animateLives = flag;
                };

            Profile.ProfileChanged += () =>
                {
                    _dirty = true;
                };
        }

        public string RaceId
        {
            get { return _raceId; }
        }

        /// <summary>
        /// Null is rejected; ClearRaceId is the way to unset the id.
        /// </summary>
        public void SetRaceId(string raceId)
        {
            if (raceId == null)
            {
                throw new ArgumentNullException("raceId");
            }
            _raceId = raceId;
        }

        public void ClearRaceId()
        {
            _raceId = null;
        }

        /// <summary>
        /// A missing file, or any read or parse error, leads to a default profile built from the
        /// daily prize config.
        /// </summary>
        private void LoadProfileFromStore()
        {
            if (_configFilesStore.FileConfigExists(ProfileName))
            {                
                try
                {
                    var preferencesFile = _configFilesStore.GetFileConfig(ProfileName);
                    using (var editor = preferencesFile.GetEditor())
                    {
                        Profile = Profile.Load(editor.Data);
                    }                    
                }
                catch {
                    //ingore
                }
            }

            if (Profile == null)
            {
                Profile = Profile.CreateDefault(_dailyConfig);
            }
        }

        public Profile Profile
        {
            get; 
            private set;
        }

        public string SocialId
        {
            get { return _userInfo.SocialId; }
        }
        
        public string Name 
        {
            get
            {
                return _userInfo.Name;
            }
        }

        public bool IsSocialMode 
        { 
            get
            {
                return !_authorizationHolder.IsStandAlone;
            }
        }
        

        /// <summary>
        /// Writes Profile values into the held User and returns that same instance, so the caller's
        /// object is the one this class stores.
        /// </summary>
        public User GetUserInfo()
        {
            //dirty but this is what server waits
            _userInfo.Lives = Profile.Lives;

            _userInfo.Gems = Profile.Gems;
            _userInfo.Level = Profile.Level;
            _userInfo.Experience = Profile.Experience;
            _userInfo.Score = Profile.HighScore;            
            _userInfo.HighScoreEver = Profile.HighScoreEver;
            _userInfo.Balance = Profile.Coins;
            _userInfo.VehicleWon = Profile.VehicleWon;
            
            return _userInfo;
        }

        /// <summary>
        /// A null user changes nothing. Otherwise each missing field is reset to 0 rather than
        /// kept, so a null Balance sets Coins to 0. Convert throws OverflowException for values
        /// outside the target range.
        /// </summary>
        private void SetUserInfo(User user)
        {
            if (user == null)
            {
                return;
            }

            Profile.Coins = user.Balance.HasValue ? Convert.ToInt32(user.Balance.Value) : 0;
            Profile.Level = user.Level.HasValue ? user.Level.Value : 0;
            Profile.Experience = user.Experience.HasValue ? Convert.ToInt32(user.Experience.Value) : 0;            
            Profile.Gems = user.Gems.HasValue ? user.Gems.Value : 0;
            Profile.HighScore = user.Score.HasValue ? Convert.ToInt64(user.Score.Value) : 0;
            Profile.Lives = user.Lives.HasValue ? user.Lives.Value : 0;

        }

        /// <summary>
        /// Parsed data is merged into the current Profile, and parse errors are ignored. A null
        /// user becomes an empty User: SetUserInfo then returns early, but HighScoreEver is still
        /// set from that empty record's value or its default.
        /// </summary>
        public void UpdateProfile(string data, User user)
        {
            try
            {
                var profile = Profile.Load(data.AsMemoryStream());
                if (profile != null)
                {
                    Profile.Merge(profile);
                }
            }
            catch (Exception)
            {               
            }

            _userInfo = user ?? new User();
            UserId = _userInfo.UserId;
            Profile.HighScoreEver = _userInfo.HighScoreEver.GetValueOrDefault();
            SetUserInfo(user);
            _dirty = true;
        }
        
        /// <summary>
        /// UserId and HighScoreEver come from the User already held, not from the argument, and the
        /// argument doesn't replace it. Only the counters in SetUserInfo use the new user.
        /// </summary>
        public void UpdateUserInfo(User user)
        {
            if (user != null)
            {
                UserId = _userInfo.UserId;
                Profile.HighScoreEver = _userInfo.HighScoreEver.GetValueOrDefault();
                SetUserInfo(user);
                _dirty = true;
            }
        }

        /// <summary>
        /// Replaces the profile contents instead of merging, and unlike UpdateProfile it leaves the
        /// static UserId as it was.
        /// </summary>
        public void SetProfile(string data, User user)
        {
            try
            {
                var profile = Profile.Load(data.AsMemoryStream());
                if (profile != null)
                {
                    Profile.SetProfile(profile);
                }
            }
            catch(Exception ex)
            {
                
            }

            _userInfo = user ?? new User();            
            Profile.HighScoreEver = _userInfo.HighScoreEver.GetValueOrDefault();
            SetUserInfo(user);
            _dirty = true;
        }
        
        /// <summary>
        /// The profile is written first, then the user record. Only the user write has its errors
        /// swallowed, so a failing profile write throws before the user record is saved.
        /// </summary>
        public void SaveProfile()
        {
            var preferencesFile = _configFilesStore.GetFileConfig(ProfileName);
            using (var editor = preferencesFile.GetEditor())
            {
                editor.Data = _serializer.Serialize(Profile);
            }
            SaveUserToStore();
        }

        public int ScoreboardPosition 
        { 
            set 
            {
                _scoreboardPosition = value;
            }

            get 
            {
                return _scoreboardPosition;
            }
        }

        /// <summary>
        /// Arguments are the gem and life animation flags, in that order. The empty handler lets
        /// Update invoke it without a null check.
        /// </summary>
        public event Action<bool, bool> ProfileChanged = (a, b) => { };

        /// <summary>
        /// On any read failure or null result, an empty User takes its place, so _userInfo is never
        /// null after construction.
        /// </summary>
        private void LoadUserFromStore()
        {
            try
            {
                using (var editor = _userStore.GetEditor())
                {
                    _userInfo = _serializer.Deserialize<User>(editor.Data);
                }
            }
            catch (Exception ex)
            {
                //ingore
            }

            if (_userInfo == null)
            {
                _userInfo = new User();                
            }
        }

        private void SaveUserToStore()
        {
            try
            {
                using (var editor = _userStore.GetEditor())
                {
                    editor.Data = _serializer.Serialize(_userInfo);
                }
            }
            catch (Exception ex)
            {
                //ingore
            }            
        }

        /// <summary>
        /// Resets the existing Profile in place, so the event subscriptions made in the constructor
        /// stay attached.
        /// </summary>
        public void ResetProfile()
        {
            Profile.SetProfile(Profile.CreateDefault(_dailyConfig));
        }

        /// <summary>
        /// If SaveProfile throws, _dirty stays true and the save is tried again on the next call.
        /// The flags are cleared only after the event has been raised.
        /// </summary>
        public void Update(Pulse.GameTime time)
        {
            if (_dirty)
            {
                SaveProfile();                
                ProfileChanged(_animateGems, _animateLives);
                _dirty = false;
                _animateGems = false;
                _animateLives = false;
            }
        }
    }
}
