/*
 * Signs in to the game center, reports the profile high score, then opens the leaderboard, all
 * inside one LoadingShower scope built from the loading and fogging screens. The three calls are
 * awaited strictly in order, so if sign-in throws, no score is reported, and if reporting throws,
 * the leaderboard is not shown.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;

namespace BelviRen.Common.IOS
{
    public class ShowGameCenterOperation : BaseAsyncOperation
    {
        private readonly IGameCenter _gameCenter;
        private readonly IUserInfoHolder _userInfo;
        private readonly ILoadingScreen _loadingScreen;
        private readonly IFoggingScreen _foggingScreen;

        public ShowGameCenterOperation(IGameCenter gameCenter, IUserInfoHolder userInfo, ILoadingScreen loadingScreen, IFoggingScreen foggingScreen)
        {
            _gameCenter = gameCenter;
            _userInfo = userInfo;
            _loadingScreen = loadingScreen;
            _foggingScreen = foggingScreen;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // The using block disposes the LoadingShower when the block exits, whether normally or
            // by an exception from any of the three awaits.
            using (new LoadingShower(_loadingScreen, _foggingScreen))
            {
                await _gameCenter.SignIn();
                await _gameCenter.ReportScore(_userInfo.Profile.HighScore);
                await _gameCenter.ShowLeaderboard();
            }
        }
    }
}
