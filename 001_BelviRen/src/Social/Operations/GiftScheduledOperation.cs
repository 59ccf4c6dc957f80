/*
 * Reads the gift refresh period, in hours, from the game config and runs GetGiftOperation through
 * the operation executor on a timer with that period. GiftSchedulingConfig reads the value once,
 * when it is constructed. The scheduled operation passes it to its base as a TimeSpan.
 */
using BelviRen.Common;
using BelviRen.Play;
using BelviRen.Social.Operations;
using BelviRen.Utils;
using MetroLog;
using System;

namespace BelviRen.Social.Operations
{
    public class GiftSchedulingConfig
    {
        public readonly int PeriodInHours;

        public GiftSchedulingConfig(ConfigProvider config)
        {
            var gameConfig = config.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            PeriodInHours = gameConfig.GiftsUpdatePeriod;
        }
    }

    public class GiftScheduledOperation : BaseScheduledOperation
    {
        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger<GiftScheduledOperation>();
        private readonly IOperationExecutor _operationExecutor;

        public GiftScheduledOperation(IOperationExecutor operationExecutor, GiftSchedulingConfig config)
            : base(TimeSpan.FromHours(config.PeriodInHours))
        {
            _operationExecutor = operationExecutor;
        }

        /// <summary>
        /// This is async void and nothing awaits a timer callback, so a failed gift operation is
        /// caught and logged here instead of escaping.
        /// </summary>
        protected override async void OnTimerTick(object obj)
        {
            try
            {
                await _operationExecutor.StartOperation<GetGiftOperation>();
            }
            catch (Exception ex)
            {
                Log.Error("Gift scheduled operation failed", ex);
            }
        }
    }
}
