/*
 * Decides when to show the rate-us popup and records when it was last shown. It shows the popup
 * only when more hours than the configured period have passed since the stored last-open time and
 * the player's level is at least the configured minimum. The popup is awaited, and the rate
 * operation runs only if the player rated. The current local time is then saved as the new
 * last-open time, and any exception on this path is swallowed.
 */
using System;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Operations;
using BelviRen.Social.Settings;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Utils;
using System.Threading.Tasks;

namespace BelviRen.Social.Services
{
    public class RateUsHandler : IRateUsHandler
    {
        private const string RateUsKey = "rateus";
        private const string LastOpenKey = "lastOpen";

        private readonly IOperationExecutor _operationExecutor;
        private readonly ISettingsSection _settingsSection;
        private readonly GameConfig _gameConfig;
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _nodesFactory;
        private readonly IUserInfoHolder _userInfo;

        /// <summary>
        /// The constructor replaces this initial value with the message config's RateUsPeriod.
        /// </summary>
        private readonly int _triggeredTimeInHours = 84;

        public RateUsHandler(IOperationExecutor operationExecutor, ISettingsManager settingsManager, ConfigProvider configProvider, IScreenShower screenShower, MenuNodesFactory nodesFactory, IUserInfoHolder userInfo)
        {
            _operationExecutor = operationExecutor;

            _settingsSection = settingsManager.GetMainSection(RateUsKey);
            _gameConfig = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            MessageConfig messageConfig = configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            _triggeredTimeInHours = messageConfig.RateUsPeriod;
            _screenShower = screenShower;
            _nodesFactory = nodesFactory;
            _userInfo = userInfo;
        }

        private DateTime GetLastOpen()
        {
            return GetDefaultDateFromSettings(LastOpenKey);
        }

        /// <summary>
        /// A missing key or a value that does not parse gives DateTime.MinValue, so the
        /// elapsed-hours test passes the first time. The value is written with DateTime.ToString
        /// and read back with DateTime.TryParse, both in the current culture.
        /// </summary>
        private DateTime GetDefaultDateFromSettings(string key)
        {
            if (!_settingsSection.KeyExists(key))
            {
                return DateTime.MinValue;
            }

            DateTime outValue;

            if (DateTime.TryParse(_settingsSection.Get(key), out outValue))
            {
                return outValue;
            }

            return DateTime.MinValue;
        }

        public bool NeedToRate()
        {
            // With an 84-hour period, a last open 90 hours ago passes the time test. The level
            // test passes when Level equals RateUsMinLevel or is above it.
            return ((DateTime.Now - GetLastOpen()).TotalHours > _triggeredTimeInHours) && !(_userInfo.Profile.Level < _gameConfig.RateUsMinLevel);
        }

        public async Task DoRateUsIfNeeded()
        {
            try
            {
                if (NeedToRate())
                {
                    bool rated = await new RateUsPopup(_screenShower, _nodesFactory).Show().ConfigureAwait(false);

                    if (rated)
                    {
                        await _operationExecutor.StartOperation<RateUsOperation>().ConfigureAwait(false);
                    }

                    // The time is saved whether or not the player rated. If the popup or the
                    // operation throws, this line is skipped, so the popup can show again on the
                    // next call.
                    _settingsSection.Set(LastOpenKey, DateTime.Now.ToString());
                }
            }
            catch
            {
            }
        }
    }
}
