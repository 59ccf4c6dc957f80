/*
 * Wraps the in-app service's RestartInAppQueueIfNeeded call as an asynchronous operation that the
 * operation framework can run.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Common.InApp;

namespace BelviRen.Common.Social.Operations.InApps
{
    public class IncrementGamesInAppOperation:BaseAsyncOperation
    {
        private readonly IInAppService _inAppService;

        public IncrementGamesInAppOperation(IInAppService inAppService)
        {
            _inAppService = inAppService;
        }

        /// <summary>
        /// The whole body is the single awaited service call, and the token goes unused.
        /// </summary>
        protected override async Task InternalExecute(CancellationToken token)
        {
            await _inAppService.RestartInAppQueueIfNeeded();
        }
    }
}
