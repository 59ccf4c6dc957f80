/*
 * Wraps the game center connection as an asynchronous operation: running it awaits Connect on the
 * injected service, so the operation finishes once the connection task does.
 */
using BelviRen.Social.Operations;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Common.Android.Social.Operations
{
    public class GameCenterLoginOperation : BaseAsyncOperation
    {
        private readonly IGameCenter _gameCenter;

        public GameCenterLoginOperation(IGameCenter gameCenter)
        {
            _gameCenter = gameCenter;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            await _gameCenter.Connect();
        }
    }
}
