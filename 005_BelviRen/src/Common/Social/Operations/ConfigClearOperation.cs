/*
 * Clears cached config files after an app version change. On each run it compares the version
 * stored in user settings with the current one. When none is stored or they differ, it deletes the
 * Configs folder under $SETTINGS, then records the current version.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Operations;
using BelviRen.Common.Contests;
using  BelviRen.Social.Services;


namespace BelviRen.Common.Social.Operations
{
    public class ConfigClearOperation : BaseAsyncOperation
    {
        private readonly OperationsQueue _applicationOperationsQueue;

        private ILocalFileSystem _localFileSystem;
        private IUserSettings _userSettings;
        private IApplicationInfo _applicationInfoProvider;

        public ConfigClearOperation(IOperationExecutor operationExexcutor, IContestsInfoHolder contestsInfoHolder, IUserSettings userSettings,
            IApplicationInfo applicationInfoProvider, ILocalFileSystem localFileSystem, OperationsQueue applicationOperationsQueue)
        {
            _localFileSystem = localFileSystem;
            _userSettings = userSettings;
            _applicationInfoProvider = applicationInfoProvider;
            _applicationOperationsQueue = applicationOperationsQueue;
        }

        protected async override Task InternalExecute(CancellationToken token)
        {
            var lastBuildVersion = _userSettings.Get("LastAppVersion");
            // For example, if "1.2" is stored and "1.3" is running, the folder is removed. On the
            // next run both are "1.3", so nothing is deleted.
            if (lastBuildVersion == null || (lastBuildVersion != null && !lastBuildVersion.Equals(_applicationInfoProvider.AppVersion))) {
                var configDirectory = _localFileSystem.GetDirectory("$SETTINGS").GetDirectory("Configs");
                if (configDirectory.Exists) {
                    // The recursive delete removes nested files and subfolders as well.
                    configDirectory.Delete(true);
                }
            }

            // The version is saved only after the delete, so if deleting throws, the old version
            // stays and the clear runs again next time.
            _userSettings.Put("LastAppVersion", _applicationInfoProvider.AppVersion);
        }
    }
}
