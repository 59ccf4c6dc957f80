/*
 * Connects the game to the Play Games leaderboard held by a GameCenterClient and reports scores to
 * it, or shows it, using a single leaderboard id read from the game config. Connect picks the
 * connection mode from a flag kept in user settings. The first time, it runs the interactive
 * sign-in and then stores the flag, so later calls connect without prompting. ReportScore and
 * ShowLeaderboard connect silently when needed and return without doing anything if that fails.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Analytics;
using BelviRen.Background;
using BelviRen.Common;
using BelviRen.Network;
using BelviRen.Payments;
using BelviRen.Play;
using BelviRen.Play.CommandQueues;
using BelviRen.Play.Controllers;
using BelviRen.Play.Controllers.Store;
using BelviRen.Play.Controllers.Store.Models;
using BelviRen.Play.Messages;
using BelviRen.Play.Repositories;
using BelviRen.Resources.Atlases;
using BelviRen.Social.Services;
using BelviRen.Social.Views.Misc;
using BelviRen.Social.Views.Store;
using BelviRen.Sounds;
using BelviRen.User;
using BelviRen.Utils;

namespace BelviRen.Android
{
    public class AndroidGameCenter : IGameCenter
    {
        private const string HasPlayedBeforeSettingKey = "hasPlayedBefore";

        private readonly IUserSettings _userSettings;
        private readonly GameCenterClient _client;
        private readonly string _leaderboardCode;


        private bool HasPlayedBefore
        {
            get
            {
                // A missing or empty setting reads as false. Otherwise Convert.ToBoolean parses
                // the text the setter stored, which is "True" or "False".
                string stringValue = _userSettings.Get( HasPlayedBeforeSettingKey );
                return !string.IsNullOrEmpty( stringValue ) && Convert.ToBoolean( stringValue );
            }
            set { _userSettings.Put( HasPlayedBeforeSettingKey, Convert.ToString( value ) ); }
        }

        public AndroidGameCenter( GameCenterClient client, ConfigProvider configProvider, IUserSettings userSettings )
        {
            GameConfig config = configProvider.Get<GameConfig>( KnownConfigs.Game.GetDescription() );
            // The leaderboard id is fixed at construction, so config changes after this point are
            // not seen.
            _leaderboardCode = config.GameCenterLeaderboardIdAndroid;
            _client = client;
            _userSettings = userSettings;
        }

        public async Task Connect()
        {
            if (_client.IsConected) return;
            // Returning players connect without the resolution UI. The first run goes through
            // SignIn, which may show account selection.
            if (HasPlayedBefore)
            {
                await _client.Connect();
            }
            else
            {
                await _client.SignIn();
                // The flag is set once the sign-in task finishes, whatever its result.
                HasPlayedBefore = true; 
            }
        }

        public async Task SignIn()
        {
            if (_client.IsConected) return;

            await _client.SignIn();
        }
        
        public async Task ReportScore( long score )
        {
            bool isConnected = await ConnectIfNeed();
            if (!isConnected) return;
            _client.SubmitScore( _leaderboardCode, score );
        }

        public async Task ShowLeaderboard()
        {
            bool isConnected = await ConnectIfNeed();
            if (!isConnected) return;
            _client.ShowLeaderboard( _leaderboardCode );
        }

        /// <summary>
        /// Uses the non-interactive Connect, so no sign-in UI appears. It yields false when the
        /// client is unavailable or the connection fails.
        /// </summary>
        private async Task<bool> ConnectIfNeed()
        {
            if (_client.IsConected) return true;

            return await _client.Connect();
        }
    }
}
