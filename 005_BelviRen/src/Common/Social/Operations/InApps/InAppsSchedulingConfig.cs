/*
 * Reads from the game config how often, in minutes, the in-app product list is fetched.
 */
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Play;

namespace BelviRen.Common.Social.Operations.InApps
{
    public class InAppsSchedulingConfig
    {
        public const int Default = 60;
        public readonly int PeriodInMinutes;

        public InAppsSchedulingConfig(ConfigProvider config)
        {
            var gameConfig = config.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            // A null value in the game config falls back to the 60-minute default.
            PeriodInMinutes = gameConfig.InAppGetListPeriodMinutes ?? Default;
        }
    }
}
