/*
 * Runs a gift check on a timer whose interval, in hours, comes from the game config. Each tick
 * starts a GetGiftOperation through the operation executor.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Play;
using MetroLog;

namespace BelviRen.Social.Operations
{
    public class GiftSchedulingConfig
    {
        public readonly int PeriodInHours;

        public GiftSchedulingConfig(ConfigProvider config)
        {
            var localGameConfig = config.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            // A GiftsUpdatePeriod of 6 gives a 6-hour tick interval.
            PeriodInHours = localGameConfig.GiftsUpdatePeriod;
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
        /// In an async void method, an exception thrown here cannot reach any caller. The catch is
        /// the only place a failed gift operation gets logged instead of escaping the timer.
        /// </summary>
        protected override async void OnTimerTick(object obj)
        {
            try
            {
                await _operationExecutor.StartOperation<GetGiftOperation>().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error("Gift scheduled operation failed", ex);
            }
        }
    }
}
