/*
 * Sends the user's profile through the social service and returns that call's task directly, so
 * its completion or fault is the operation's own.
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
