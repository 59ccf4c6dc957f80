/*
 * Runs UpdateInAppsOperation through the injected executor on a repeating timer whose period comes
 * from the config. Any failure is logged instead of being thrown.
 */
using System;
using BelviRen.Social.Operations;
using BelviRen.Common.InApp;
using MetroLog;

namespace BelviRen.Common.Social.Operations.InApps
{
    public class InAppsScheduledOperation: BaseScheduledOperation
    {
        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger<InAppsScheduledOperation>();
        private readonly IOperationExecutor _operationExecutor;

        /// <summary>
        /// The config value is in minutes; for example, a PeriodInMinutes of 30 gives a 30-minute
        /// tick period.
        /// </summary>
        public InAppsScheduledOperation(IOperationExecutor operationExecutor, InAppsSchedulingConfig config) : base(TimeSpan.FromMinutes(config.PeriodInMinutes))
        {
            _operationExecutor = operationExecutor;
        }

        /// <summary>
        /// The handler is async void, so nothing awaits it, and the catch is the only place its
        /// errors are seen.
        /// </summary>
        protected override async void OnTimerTick(object obj)
        {
            try
            {
                await _operationExecutor.StartOperation<UpdateInAppsOperation>();
            }
            catch (Exception ex)
            {
                Log.Error("In-apps scheduled operation failed", ex);
            }
        }
    }
}
