/*
 * Operation that, when run, asks the in-app service to refresh its list and completes once that
 * refresh finishes; the cancellation token is not passed on.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;

namespace BelviRen.Common.InApp
{
    public class UpdateInAppsOperation : BaseAsyncOperation
    {
        private readonly IInAppService _inAppService;

        public UpdateInAppsOperation(IInAppService inAppService)
        {
            _inAppService = inAppService;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            await _inAppService.UpdateList();
        }
    }
}
