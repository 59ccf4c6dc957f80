/*
 * Registers for notifications when the app setting allows it, and completes synchronously either
 * way.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Notifications;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Social.Operations
{
    public class InitializeNotificationsOperation : BaseAsyncOperation
    {
        private readonly INotificationsService _notificationService;
        private readonly IAppSettings _appSettings;

        public InitializeNotificationsOperation(INotificationsService notificationService, IAppSettings appSettings)
        {
            _notificationService = notificationService;
            _appSettings = appSettings;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            if (_appSettings.Notifications)
            {
                _notificationService.Register();
            }

            // A completed Task<NullType> serves as the returned Task, so no async state machine is
            // needed.
            return Task.FromResult(NullType.Value);
        }
    }
}
