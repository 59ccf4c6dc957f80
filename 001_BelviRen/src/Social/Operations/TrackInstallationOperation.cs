/*
 * Tracks the installation once. If the persisted flag says tracking is needed, it calls the
 * tracker and then writes the flag false, so later runs do nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Social.Operations
{
    public class TrackInstallationOperation : BaseAsyncOperation
    {
        private readonly IInstallationTracker _installationTracker;
        private readonly InstallationTrackingSettings _settings;

        public TrackInstallationOperation(IInstallationTracker installationTracker, InstallationTrackingSettings settings)
        {
            _installationTracker = installationTracker;
            _settings = settings;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            if (_settings.NeedTrackInstallation)
            {
                _installationTracker.TrackInstallation();
                // The flag is cleared only after TrackInstallation returns, so if that call
                // throws, the flag stays true and the next run tries again.
                _settings.NeedTrackInstallation = false;
            }

            // All work here is synchronous, so an already completed task is returned.
            return Task.FromResult(NullType.Value);
        }
    }
}
