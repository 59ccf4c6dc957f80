/*
 * Runs ISocialService.GetProfile as an operation and returns its task directly, so the operation
 * finishes or fails together with that call.
 */
using BelviRen.Social.Services;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public class GetUserProfileOperation : BaseAsyncOperation
    {
        private readonly ISocialService _socialService;

        public GetUserProfileOperation(ISocialService socialService)
        {
            _socialService = socialService;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            return _socialService.GetProfile();
        }
    }
}
