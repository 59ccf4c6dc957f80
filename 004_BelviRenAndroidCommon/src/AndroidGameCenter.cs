/*
 * Adapts a Google Play Games client to the game's IGameCenter contract, reading the Android
 * leaderboard id from the game config once at construction. Connect signs in interactively on the
 * first launch and connects silently afterwards, using a persisted user setting to tell the two
 * cases apart. ReportScore and ShowLeaderboard first try a silent connect and do nothing if it
 * yields false.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Play;

namespace BelviRen.Android.Common
{
    public class AndroidGameCenter : IGameCenter
    {
        private readonly IUserSettings _userSettings;
        private readonly GameCenterClient _client;
        private readonly string _leaderboardCode;
        private const string HasPlayedBeforeSettingKey = "hasPlayedBefore";

        public AndroidGameCenter(GameCenterClient client, ConfigProvider configProvider, IUserSettings userSettings)
        {
            var gameConfig = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            _leaderboardCode = gameConfig.GameCenterLeaderboardIdAndroid;
            _client = client;
            _userSettings = userSettings;
        }

        private bool HasPlayedBefore
        {
            get
            {
                var value = _userSettings.Get(HasPlayedBeforeSettingKey);
                // A missing or empty setting counts as not played before; otherwise the stored
                // "True" or "False" text written by the setter is parsed back.
                return !string.IsNullOrEmpty(value) && Convert.ToBoolean(value);
            }
            set { _userSettings.Put(HasPlayedBeforeSettingKey, Convert.ToString(value)); }
        }

        public async Task Connect()
        {
            if (!_client.IsConected)
            {
                // A returning player gets the non-interactive connect, so no sign-in UI is shown
                // to them here.
                if (HasPlayedBefore)
                {
                    await _client.Connect();
                }
                else
                {
                    await _client.SignIn();
                    // The flag is written once the sign-in task finishes, whatever its bool
                    // result, so every later call takes the silent path.
                    HasPlayedBefore = true;
                }
            }
        }

        public async Task SignIn()
        {
            if (!_client.IsConected)
            {
                await _client.SignIn();
            }
        }

        public async Task ReportScore(long score)
        {
            bool connected = await ConnectIfNeed();
            if (connected)
            {
                _client.SubmitScore(_leaderboardCode, score);
            }
        }

        public async Task ShowLeaderboard()
        {
            bool connected = await ConnectIfNeed();
            if (connected)
            {
                _client.ShowLeaderboard(_leaderboardCode);
            }
        }

        private async Task<bool> ConnectIfNeed()
        {
            if (_client.IsConected)
            {
                return true;
            }
            // GameCenterClient.Connect does not launch a resolution activity, so a player who is
            // not signed in gets false here instead of a prompt.
            return await _client.Connect();
        }
    }
}
