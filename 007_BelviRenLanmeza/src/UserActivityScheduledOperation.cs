/*
 * Builds the activity-report interval from the game config's ReportUserActivityPeriod. On each
 * timer tick of the base scheduled operation, it starts an UpdateUserActivityOperation through the
 * operation executor.
 */
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Social.Operations;

namespace BelviRen.Lanmeza
{
    public class UserActivitySchedulingConfig
    {
        public readonly int PeriodInMinutes;

        public UserActivitySchedulingConfig(ConfigProvider config)
        {
            var gameConfig = config.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            PeriodInMinutes = gameConfig.ReportUserActivityPeriod;
        }
    }

    public class UserActivityScheduledOperation : BaseScheduledOperation
    {
        private readonly IOperationExecutor _operationExecutor;

        public UserActivityScheduledOperation(IOperationExecutor operationExecutor, UserActivitySchedulingConfig config)
            : base(System.TimeSpan.FromMinutes(config.PeriodInMinutes))
        {
            _operationExecutor = operationExecutor;
        }

        protected override async void OnTimerTick(object obj)
        {
            await _operationExecutor.StartOperation<UpdateUserActivityOperation>();
        }
    }
}
