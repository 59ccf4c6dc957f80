/*
 * Runs the game center login as an asynchronous operation: executing it awaits the injected game
 * center's Connect call, and any exception from that call surfaces from InternalExecute.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;

namespace BelviRen.Common.Android.Social.Operations {
    public class GameCenterLoginOperation : BaseAsyncOperation {
        private readonly IGameCenter _gameCenter;

        public GameCenterLoginOperation(IGameCenter gameCenter) {
            _gameCenter = gameCenter;
        }

        protected override async Task InternalExecute(CancellationToken token) {
            await _gameCenter.Connect();
        }
    }
}
