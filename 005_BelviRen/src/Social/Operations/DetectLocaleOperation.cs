/*
 * Checks the locale saved in user settings against the device language on the game thread. When
 * nothing was saved, or the two differ, it removes every config store entry keyed by a
 * KnownConfigs description and records the device language as the saved locale. When they match,
 * nothing is changed.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pulse;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations {
    public class DetectLocaleOperation : BaseAsyncOperation {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IConfigStore _configStore;
        private readonly IUserSettings _userSettings;
        private readonly Pulse.Game _game;
        private readonly IAppSettings _appSettings;

        public DetectLocaleOperation(Pulse.Game game, IDeviceInfoProvider deviceInfoProvider, IConfigStore configStore, IUserSettings userSettings, IAppSettings appSettings) {
            _deviceInfoProvider = deviceInfoProvider;
            _configStore = configStore;
            _userSettings = userSettings;
            _appSettings = appSettings;
            _game = game;
        }

        protected override async Task InternalExecute(CancellationToken token) {
            // Awaiting the game thread environment moves the remaining settings and config store
            // work onto the game thread.
            await _game.Platform.GameThreadEnvironment;

            var storedLocale = _userSettings.Get("Locale");
            var systemLocale = _deviceInfoProvider.Language;

            // An empty saved value counts the same as a missing one, so the cached configs are
            // cleared and the locale is written.
            if (string.IsNullOrEmpty(storedLocale) || systemLocale != storedLocale) {
                // The descriptions are collected into a list first and only then removed one by
                // one from the config store.
                var descriptions = EnumEx.GetDescriptions<KnownConfigs>().ToList();
                foreach (var description in descriptions) {
                    _configStore.Remove(description);
                }

                _userSettings.Put("Locale", _deviceInfoProvider.Language);
            }
        }
    }
}
