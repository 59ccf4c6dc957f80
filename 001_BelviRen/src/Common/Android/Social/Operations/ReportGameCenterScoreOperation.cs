/*
 * Reports the profile's high score to the game-center service as one asynchronous operation step.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Common.Android.Social.Operations
{
    public class ReportGameCenterScoreOperation : BaseAsyncOperation
    {
        private readonly IGameCenter _gameCenter;
        private readonly IUserInfoHolder _userInfo;

        public ReportGameCenterScoreOperation(IGameCenter gameCenter, IUserInfoHolder userInfo)
        {
            _gameCenter = gameCenter;
            _userInfo = userInfo;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // HighScore is read when the operation runs, not when it is built, so the value
            // current at execution is sent.
            await _gameCenter.ReportScore(_userInfo.Profile.HighScore);
        }
    }
}
