/*
 * Initializes the app settings synchronously through IAppSettings.Init, then returns a completed
 * task, so the operation counts as finished as soon as Init returns.
 */
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public class InitSettingsOperation : BaseAsyncOperation
    {
        private readonly IAppSettings _settings;

        public InitSettingsOperation(IAppSettings settings)
        {
            _settings = settings;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            _settings.Init();
            return Task.FromResult(NullType.Value);
        }
    }
}
