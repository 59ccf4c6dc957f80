/*
 * Looks up the message config under the description string of the Message known-config key and
 * shares its ShareMoreLink through the sharing service. The operation completes when the sharing
 * task completes, and the cancellation token is not used.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Play.Configs;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class ShareMoreOperation : BaseAsyncOperation
    {
        private readonly ISharingSevice _sharingService;
        private readonly ConfigProvider _configProvider;

        public ShareMoreOperation(ISharingSevice sharingService, ConfigProvider configProvider)
        {
            _sharingService = sharingService;
            _configProvider = configProvider;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            var messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            return _sharingService.ShareUrl(messageConfig.ShareMoreLink);
        }
    }
}
