/*
 * Sends the user profile through the social service. The service's task is returned directly, so
 * the operation completes when the send completes.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class SendUserProfileOperation : BaseAsyncOperation
    {
        private readonly ISocialService _socialService;

        public SendUserProfileOperation(ISocialService socialService)
        {
            _socialService = socialService;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            return _socialService.SendProfile();
        }
    }
}
