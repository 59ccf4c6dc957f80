/*
 * Keeps the player's Profile and User record in memory, loading both from the "Configs" config
 * store at construction. Profile events, UpdateProfile and SetProfile set a dirty flag. The next
 * Update call then saves the profile and user, raises ProfileChanged with the gem animation flag,
 * and clears both flags. UpdateProfile merges incoming profile data into the current profile,
 * while SetProfile hands it to Profile.SetProfile. Both then overwrite counters from the User's
 * fields. GetUserInfo copies profile values back into the User before returning it.
 */
namespace BelviRen.Social.Services
{
    using System;

    using BelviRen.Common;

    using BelviRen.Network;

    using Network.Api.Common.Dto;

    using Pulse;

    using BelviRen.Utils;

    /// <summary>
    /// Implements saving/restoring of game data from several sources including local storage as well as social networks.
    /// </summary>
    public class UserInfoHolder : IUserInfoHolder
    {
        /// <summary>
        /// Because this field is static, the id from the most recent UpdateProfile call is shared
        /// by all instances. SetProfile does not change it.
        /// </summary>
        public static string UserId;
        private const string ConfigStoreName = "Configs";
        private const string UserStoreName = "UserInfo";
        private const string ProfileName = "Profile";
        /// <summary>
        /// These two flags are set by profile events and the update methods, and Update consumes
        /// them together.
        /// </summary>
        private bool _dirty;
        private bool _animateGems;
        /// <summary>
        /// Stays at int.MaxValue until a caller sets ScoreboardPosition, since nothing else in this
        /// class changes it.
        /// </summary>
        private int _scoreboardPosition = int.MaxValue;
        private readonly IJsonSerializer _serializer;
        private readonly IAuthorizationHolder _authorizationHolder;
        private readonly ConfigFile _userStore;
        private readonly ConfigFilesStore _configFilesStore;
        private readonly DailyPrizeConfig _dailyConfig;
        private User _userInfo;

        public UserInfoHolder(ConfigManager configManager, IJsonSerializer serializer, IAuthorizationHolder authorizationHolder, ConfigProvider configProvider)
        {
            _serializer = serializer;
            _configFilesStore = configManager.GetConfigFileStore(ConfigStoreName);
            _userStore = _configFilesStore.GetOrAddConfigFile(UserStoreName);
            _dailyConfig = configProvider.Get<DailyPrizeConfig>(KnownConfigs.DailyPrize.GetDescription());
            _authorizationHolder = authorizationHolder;
            // Profile must be assigned before the event subscriptions below, which dereference it.
            LoadUserFromStore();
            LoadProfileFromStore();

            Profile.CoinsChanged += () => _dirty = true;
            // The flag from the last GemsChanged event before Update decides whether Update asks
            // for a gem animation.
            Profile.GemsChanged += (flag) =>
                {
                    _dirty = true;
                    _animateGems = flag;
                };
            Profile.LivesChanged += () => _dirty = true;
            Profile.ProfileChanged += () => _dirty = true;
        }

        private void LoadProfileFromStore()
        {
            // Any exception while reading or parsing is swallowed, and a null Profile then falls
            // through to the default built from the daily prize config.
            if (_configFilesStore.FileConfigExists(ProfileName))
            {
                try
                {
                    var profile = _configFilesStore.GetFileConfig(ProfileName);
                    using (var data = profile.GetEditor())
                    {
                        Profile = BelviRen.Common.Profile.Load(data.Data);
                    }
                }
                catch
                {
                }
            }

            if (Profile == null)
            {
                Profile = BelviRen.Common.Profile.CreateDefault(_dailyConfig);
            }
        }

        public event Action<bool> ProfileChanged = (flag) => { };

        public BelviRen.Common.Profile Profile { get; private set; }

        public string SocialId
        {
            get { return _userInfo.SocialId; }
        }

        public string Name
        {
            get { return _userInfo.Name; }
        }

        public bool IsSocialMode
        {
            get { return !_authorizationHolder.IsStandAlone; }
        }

        public User GetUserInfo()
        {
            // Profile is the source for these fields, which are overwritten on every call. The
            // returned object is the same User instance this holder keeps and later saves.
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

        private void SetUserInfo(User user)
        {
            if (user == null)
            {
                return;
            }

            // A missing value becomes 0 instead of keeping the current profile value. A balance,
            // experience or score outside the target integer range makes Convert throw
            // OverflowException.
            Profile.Coins = user.Balance.HasValue ? Convert.ToInt32(user.Balance.Value) : 0;
            Profile.Level = user.Level.HasValue ? user.Level.Value : 0;
            Profile.Experience = user.Experience.HasValue ? Convert.ToInt32(user.Experience.Value) : 0;
            Profile.Gems = user.Gems.HasValue ? user.Gems.Value : 0;
            Profile.HighScore = user.Score.HasValue ? Convert.ToInt64(user.Score.Value) : 0;
            Profile.Lives = user.Lives.HasValue ? user.Lives.Value : 0;
        }

        public void UpdateProfile(string data, User user)
        {
            try
            {
                // A parse failure is ignored, so the User fields below are still applied to the
                // unmerged profile.
                var profile = BelviRen.Common.Profile.Load(data.AsMemoryStream());
                if (profile != null)
                {
                    Profile.Merge(profile);
                }
            }
            catch (Exception)
            {
            }
            // A null user is replaced by an empty User, and HighScoreEver takes its default.
            // SetUserInfo then returns early, so the other counters keep their current values.
            _userInfo = user ?? new User();
            UserId = _userInfo.UserId;
            Profile.HighScoreEver = _userInfo.HighScoreEver.GetValueOrDefault();
            SetUserInfo(user);
            // The write is deferred to the next Update call rather than done here.
            _dirty = true;
        }

        public void SetProfile(string data, User user)
        {
            try
            {
                var profile = BelviRen.Common.Profile.Load(data.AsMemoryStream());
                if (profile != null)
                {
                    Profile.SetProfile(profile);
                }
            }
            catch
            {
            }

            _userInfo = user ?? new User();
            Profile.HighScoreEver = _userInfo.HighScoreEver.GetValueOrDefault();
            SetUserInfo(user);
            _dirty = true;
        }

        /// <summary>
        /// The profile is written first and the User second. Only the User write swallows
        /// exceptions, so an exception from the profile write reaches Update before ProfileChanged
        /// fires and before the flags are reset.
        /// </summary>
        public void SaveProfile()
        {
            var profile = _configFilesStore.GetFileConfig(ProfileName);
            using (var data = profile.GetEditor())
            {
                data.Data = _serializer.Serialize(Profile);
            }

            SaveUserToStore();
        }

        public int ScoreboardPosition
        {
            get { return _scoreboardPosition; }
            set { _scoreboardPosition = value; }
        }

        private void LoadUserFromStore()
        {
            try
            {
                using (var config = _userStore.GetEditor())
                {
                    _userInfo = _serializer.Deserialize<User>(config.Data);
                }
            }
            catch
            {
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
                using (var config = _userStore.GetEditor())
                {
                    config.Data = _serializer.Serialize(_userInfo);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saving is batched, so several changes between calls produce one write and one
        /// ProfileChanged event. The time argument is not used.
        /// </summary>
        public void Update(GameTime time)
        {
            if (_dirty)
            {
                SaveProfile();
                ProfileChanged(_animateGems);
                _dirty = false;
                _animateGems = false;
            }
        }
    }
}
