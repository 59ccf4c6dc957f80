/*
 * Wraps a Google API client for the Games API and turns its callback-based connect into a
 * Task<bool>. Each Connect or SignIn call replaces a shared TaskCompletionSource that OnConnected
 * completes with true and OnConnectionFailed or a cancelled resolution completes with false.
 * SignIn differs only in setting a flag that lets a failure with a resolution launch the
 * resolution activity; its result comes back through the IGameCenterActivity event and, on
 * success, retries the connect. If Play Services are unavailable the inner client is null, the
 * public operations return early and connect tasks finish with false.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Games;
using Android.OS;
using Android.Views;
using Java.Lang;

namespace BelviRen.Android.Common
{
    public class GameCenterClient : Object, IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener, IGooglePlayServicesClientOnConnectionFailedListener
    {
        /// <summary>
        /// Tags the sign-in resolution activity; HandleActivityResult ignores results with any
        /// other code, including REQUEST_LEADERBOARD.
        /// </summary>
        private const int RC_RESOLVE = 9001;
        private const int REQUEST_LEADERBOARD = 9002;
        private readonly Activity _activity;
        private readonly IGoogleApiClient _client;
        /// <summary>
        /// The pending connect attempt that the connection callbacks complete; whichever source is
        /// current at callback time is the one that receives the result.
        /// </summary>
        private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        /// <summary>
        /// True only during an interactive sign-in; it is cleared before the retry, so a second
        /// failure completes with false instead of launching resolution again.
        /// </summary>
        private bool _shouldResolveSignInError = false;

        public GameCenterClient(Activity activity, IGameCenterActivity activityResultHandler)
        {
            _activity = activity;
            _client = CreateClientIfPlayServicesAvailable();
            activityResultHandler.HandleActivityResult += HandleActivityResult;
        }

        private IGoogleApiClient CreateClientIfPlayServicesAvailable()
        {
            // Without Play Services no client is built, and the null client is what every other
            // member checks.
            if (GooglePlayServicesUtil.IsGooglePlayServicesAvailable(_activity) != ConnectionResult.Success)
            {
                return null;
            }
            var builder = GamesClass.GamesOptions
                         .InvokeBuilder()
                         .SetShowConnectingPopup(false, (int)GravityFlags.Bottom)
                         .Build();
            // This object serves as both the connection callbacks and the failure listener, so
            // OnConnected and OnConnectionFailed below receive the outcomes.
            return new GoogleApiClientBuilder(_activity, this, this)
                         .AddApi(GamesClass.Api, builder)
                         .AddScope(GamesClass.ScopeGames)
                         .Build();
        }

        public bool IsConected
        {
            get { return _client != null && _client.IsConnected; }
        }

        public void SubmitScore(string leaderboardCode, long score)
        {
            if (_client == null)
            {
                return;
            }
            GamesClass.Leaderboards.SubmitScore(_client, leaderboardCode, score);
        }

        public void ShowLeaderboard(string leaderboardCode)
        {
            if (_client == null)
            {
                return;
            }
            var intent = GamesClass.Leaderboards.GetLeaderboardIntent(_client, leaderboardCode);
            _activity.StartActivityForResult(intent, REQUEST_LEADERBOARD);
        }

        public void IncrementAchievement(string achievementId, int numberOfSteps)
        {
            if (_client == null)
            {
                return;
            }
            GamesClass.Achievements.Increment(_client, achievementId, numberOfSteps);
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
            if (_client == null)
            {
                return Task.FromResult(false);
            }
            // A fresh source per attempt keeps an earlier, already completed result from answering
            // the new call.
            _tcs = new TaskCompletionSource<bool>();
            _client.Connect();
            return _tcs.Task;
        }

        public void Disconnect()
        {
            if (_client == null)
            {
                return;
            }
            _client.Disconnect();
        }

        private void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode != RC_RESOLVE)
            {
                return;
            }
            if (resultCode == Result.Ok)
            {
                // A successful resolution only triggers a retry while a sign-in is still waiting
                // to resolve and the client is not yet connected.
                if (_client == null || _client.IsConnected || !_shouldResolveSignInError)
                {
                    return;
                }
                _shouldResolveSignInError = false;
                _client.Connect();
            }
            else
            {
                // The user cancelled or the resolution failed; TrySetResult does nothing if the
                // source was already completed.
                _tcs.TrySetResult(false);
            }
        }

        // Connection callbacks
        public void OnConnected(Bundle connectionHint)
        {
            _tcs.TrySetResult(true);
        }

        public void OnConnectionSuspended(int cause)
        {
            if (_client == null)
            {
                return;
            }
            // On suspension the client is disconnected; the pending task is not touched here.
            _client.Disconnect();
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
            if (result.HasResolution && _shouldResolveSignInError)
            {
              // The task stays pending until the resolution activity reports back through
              // HandleActivityResult with RC_RESOLVE.
              result.StartResolutionForResult(_activity, RC_RESOLVE);
            }
            else
            {
                _tcs.TrySetResult(false);
            }
        }
    }
}
