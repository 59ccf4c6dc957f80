/*
 * Prepares the lobby in three steps, each started through the executor and awaited before the next
 * begins. It syncs the user profile first, then updates the scoreboard, then reports the score to
 * the game center.
 */
using BelviRen.Social.Operations;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public class GoToLobbyOperation : BaseAsyncOperation
    {
        private readonly IOperationExecutor _operationExexcutor;

        public GoToLobbyOperation(IOperationExecutor operationExexcutor)
        {
            _operationExexcutor = operationExexcutor;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            await _operationExexcutor.StartOperation<SyncUserProfileOperation>();
            await _operationExexcutor.StartOperation<UpdateScoreBoardOperation>();
            await _operationExexcutor.StartOperation<BelviRen.Common.Android.Social.Operations.ReportGameCenterScoreOperation>();
        }
    }
}
