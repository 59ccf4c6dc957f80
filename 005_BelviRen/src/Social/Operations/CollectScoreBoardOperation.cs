/*
 * Operation that asks the social service to collect the score board and discards any exception, so
 * a failure never faults the operation.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class CollectScoreBoardOperation : BaseAsyncOperation
    {
        private readonly ISocialService _socialService;

        public CollectScoreBoardOperation(ISocialService socialService)
        {
            _socialService = socialService;
        }

        protected override async System.Threading.Tasks.Task InternalExecute(CancellationToken token)
        {
            // The cancellation token is not passed to the service, so cancelling does not
            // interrupt the call.
            try
            {
                await _socialService.CollectScoreBoard();
            }
            catch
            {
            }
        }
    }
}
