/*
 * Shares the ShareMoreLink from the message config through the sharing service.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Social.Services;
using BelviRen.Utils;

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
            // The config is fetched on every run, keyed by the description string of
            // KnownConfigs.Message. The operation's task is the one ShareUrl returns.
            var messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            return _sharingService.ShareUrl(messageConfig.ShareMoreLink);
        }
    }
}
