/*
 * Reports the installation to the tracker only while the stored flag is set, then clears the flag
 * so later runs skip the call. All the work is synchronous, and the method returns a task that has
 * already completed.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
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
                // The flag is cleared only after TrackInstallation returns, so if that call throws
                // the flag stays set and the next run tries again.
                _settings.NeedTrackInstallation = false;
            }
            return Task.FromResult(NullType.Value);
        }
    }
}
