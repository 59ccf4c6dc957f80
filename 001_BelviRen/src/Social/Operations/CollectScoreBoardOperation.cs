/*
 * Runs the social service's score board collection as an operation and swallows any exception it
 * throws, so a failed collection never faults this operation.
 */
using System.Threading;
using System.Threading.Tasks;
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

        protected override async Task InternalExecute(CancellationToken token)
        {
            try
            {
                // The cancellation token is not passed on, so collection runs to completion once
                // started.
                await _socialService.CollectScoreBoard();
            }
            catch
            {
                //ignore errors
            }
        }
    }
}
