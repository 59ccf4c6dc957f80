/*
 * Refreshes the lobby by queuing a profile sync, a challenge update and a scoreboard update on the
 * shared application queue. It then waits for the queue.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Contests;
using BelviRen.Common.Social.Operations;
using BelviRen.Social.Operations.Contests;

namespace BelviRen.Social.Operations
{
    public class GoToLobbyOperation : BaseAsyncOperation
    {
        private readonly OperationsQueue _applicationOperationsQueue;

        /// <summary>
        /// Of the three arguments, only the queue is kept. The executor and contests holder are
        /// accepted but not stored.
        /// </summary>
        public GoToLobbyOperation(IOperationExecutor operationExexcutor, 
            IContestsInfoHolder contestsInfoHolder,
            OperationsQueue applicationOperationsQueue)
        {
            _applicationOperationsQueue = applicationOperationsQueue;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            _applicationOperationsQueue.Enqueue<SyncUserProfileOperation>();
            _applicationOperationsQueue.Enqueue<UpdateChallengesOperation>();
            _applicationOperationsQueue.Enqueue<UpdateScoreBoardOperation>();

            // The operation does not complete until the task from WaitQueueAsync does, so the
            // lobby refresh finishes with the queue.
            await _applicationOperationsQueue.WaitQueueAsync();
        }
    }
}
