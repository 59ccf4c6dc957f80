/*
 * Clears locale-dependent cached configs whenever the device language differs from the language
 * last recorded in user settings. After clearing, it records the current device language, so later
 * runs leave the cache alone until the language changes again.
 */
using Pulse;
using BelviRen.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using BelviRen.Utils;

namespace BelviRen.Social.Operations
{
    public class DetectLocaleOperation : BaseAsyncOperation
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IConfigStore _configStore;
        private readonly IUserSettings _userSettings;
        private readonly Game _game;

        public DetectLocaleOperation(Game game, IDeviceInfoProvider deviceInfoProvider, IConfigStore configStore, IUserSettings userSettings)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _configStore = configStore;
            _userSettings = userSettings;
            _game = game;
        }

        protected async override Task InternalExecute(CancellationToken token)
        {
            // Settings and the config store are only touched after this platform awaitable
            // completes.
            await _game.Platform.GameThreadEnvironment;

            var storedLanguage = _userSettings.Get("Locale");
            var currentLanguage = _deviceInfoProvider.Language;
            // A missing or empty stored value counts as a change, so the first run always clears.
            // For example, a stored "en" against a device "de" clears the configs and stores "de".
            if (string.IsNullOrEmpty(storedLanguage) || currentLanguage != storedLanguage)
            {
                // Each description of the KnownConfigs enum is used as a store key.
                var configs = EnumEx.GetDescriptions<KnownConfigs>().ToList();
                foreach (var config in configs)
                {
                    _configStore.Remove(config);
                }

                _userSettings.Put("Locale", _deviceInfoProvider.Language);
            }
        }
    }
}
