/*
 * Opens the game center leaderboard while a loading screen is shown. The handle from StartShowing
 * is disposed when the leaderboard call completes or throws, because the using block ends on
 * either path.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Social.Utils;

namespace BelviRen.Common.IOS
{
    public class ShowGameCenterOperation : BaseAsyncOperation
    {
        private readonly IGameCenter _gameCenter;
        private readonly ILoadingScreen _loadingScreen;

        public ShowGameCenterOperation(IGameCenter gameCenter, ILoadingScreen loadingScreen)
        {
            _gameCenter = gameCenter;
            _loadingScreen = loadingScreen;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            using(_loadingScreen.StartShowing())
            {
                await _gameCenter.ShowLeaderboard();
            }
        }
    }
}
