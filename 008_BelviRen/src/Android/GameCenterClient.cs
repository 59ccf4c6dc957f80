/*
 * Wraps a Google Play Games API client and exposes its callback-based connection as Tasks. The
 * client is built only when Play services are available. Otherwise every operation returns without
 * effect and connection tasks resolve to false. SignIn and Connect share one TaskCompletionSource,
 * completed by OnConnected, OnConnectionFailed or the activity result. Only SignIn allows
 * launching the resolution UI, whose outcome arrives through HandleActivityResult.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Games;
using Android.OS;
using Android.App;
using Android.Views;

namespace BelviRen.Android
{
    public class GameCenterClient
        : Java.Lang.Object, IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener
    {
        /// <summary>
        /// Request code for the sign-in resolution activity. HandleActivityResult reacts only to
        /// this code and ignores REQUEST_LEADERBOARD results.
        /// </summary>
        private const int RC_RESOLVE = 9001;
        private const int REQUEST_LEADERBOARD = 9002;


        private readonly Activity _activity;
        private readonly IGoogleApiClient _client;
        
        /// <summary>
        /// Replaced on each connection attempt. TrySetResult lets several callbacks report without
        /// throwing, and only the first result counts.
        /// </summary>
        private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        /// <summary>
        /// True only during a SignIn attempt. It decides whether a failed connection launches
        /// resolution and whether a successful resolution result triggers a reconnect.
        /// </summary>
        private bool _shouldResolveSignInError = false;

        public GameCenterClient( Activity activity, IGameCenterActivity activityResultHandler )
        {
            _activity = activity;
            _client = CreateClientIfPlayServicesAvailable();
            // Resolution results reach this class only through this event.
            activityResultHandler.HandleActivityResult += HandleActivityResult;
        }

        private IGoogleApiClient CreateClientIfPlayServicesAvailable()
        {
            if (GooglePlayServicesUtil.IsGooglePlayServicesAvailable( _activity ) != ConnectionResult.Success)
                return null;

            // Turns off the library's own connecting popup, which would otherwise appear at the
            // bottom.
            global::Android.Gms.Common.Apis.Api.IApiOptionsHasOptions options =
                GamesClass.GamesOptions.InvokeBuilder().SetShowConnectingPopup( false, (int) GravityFlags.Bottom ).Build();

            return new GoogleApiClientBuilder( _activity, this, this ).AddApi( GamesClass.Api, options )
                                                                 .AddScope( GamesClass.ScopeGames ).Build();
        }

        public bool IsConected
        {
            get { return _client != null && _client.IsConnected; }
        }

        public void SubmitScore( string leaderboardCode, long score )
        {
            if (_client == null) return;

            // The submission result is not observed.
            GamesClass.Leaderboards.SubmitScore( _client, leaderboardCode, score );
        }

        public void ShowLeaderboard( string leaderboardCode )
        {
            if (_client == null) return;
            Intent intent = GamesClass.Leaderboards.GetLeaderboardIntent( _client, leaderboardCode );
            // The leaderboard screen's result is ignored by HandleActivityResult.
            _activity.StartActivityForResult( intent, REQUEST_LEADERBOARD );
        }

        public void IncrementAchievement( string achievementId, int numberOfSteps )
        {
            if (_client == null) return;

            GamesClass.Achievements.Increment( _client, achievementId, numberOfSteps );
        }

        public Task<bool> SignIn()
        {
            _shouldResolveSignInError = true;
            return InternalConnect();
        }

        public Task<bool> Connect()
        {
            _shouldResolveSignInError = false;
            return InternalConnect();
        }

        private Task<bool> InternalConnect()
        {
            // Without Play services, the attempt resolves to false at once instead of waiting for
            // callbacks.
            if (_client == null) return Task.FromResult( false );

            _tcs = new TaskCompletionSource<bool>();
            _client.Connect();
            return _tcs.Task;
        }

        public void Disconnect()
        {
            if (_client == null) return;

            _client.Disconnect();
        }

        private void HandleActivityResult( int requestCode, Result resultCode, Intent data )
        {
            if (requestCode != RC_RESOLVE) return;

            // After a successful resolution, the client reconnects once and the flag is cleared.
            // If that connection fails again, the task completes with false instead of reopening
            // the UI. The connect result still arrives through OnConnected or OnConnectionFailed.
            if (resultCode == Result.Ok)
            {
                if (_client != null && !_client.IsConnected && _shouldResolveSignInError)
                {
                    _shouldResolveSignInError = false;
                    _client.Connect();
                }
            }
            else
            {
                // A cancelled or failed resolution ends the pending attempt with false.
                _tcs.TrySetResult( false );
            }
        }

        #region ConnectionCallbacks implementation

        public void OnConnected( Bundle connectionHint )
        {
            _tcs.TrySetResult( true );
        }

        public void OnConnectionSuspended( int cause )
        {
            if (_client == null) return;

            // Disconnects on suspension and leaves any pending task as it is.
            _client.Disconnect();
        }

        public void OnConnectionFailed( ConnectionResult result )
        {
            // Resolution is attempted only when the failure has one and the attempt came from
            // SignIn. Otherwise the attempt resolves to false.
            if (result.HasResolution && _shouldResolveSignInError)
                result.StartResolutionForResult( _activity, RC_RESOLVE );
            else
                _tcs.TrySetResult( false );
        }

        #endregion
    }
}
