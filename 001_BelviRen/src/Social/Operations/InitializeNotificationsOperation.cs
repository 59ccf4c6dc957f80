/*
 * Registers with the notification service only when the Notifications app setting is on, and
 * otherwise does nothing. The setting is read at execution time. In either case the work is
 * synchronous and returns a completed task.
 */
using BelviRen.Notifications;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using System.Threading;
using System.Threading.Tasks;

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
            
            return Task.FromResult(NullType.Value);
        }
    }
}
