/*
 * Drives application start-up by starting a fixed chain of operations through the executor and
 * awaiting each before the next, from game-center login and challenge updates through login,
 * server and settings initialization, notifications, payment setup, install tracking and config
 * loading, ending in the lobby. Only after the lobby step completes is the gift scheduler started.
 * If an awaited step's task faults, the exception propagates out of this method and none of the
 * later steps or the scheduler run.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Android.Social.Operations;
using BelviRen.Social.Operations;

namespace BelviRen.Social.Operations
{
    public class FacebookStartUpOperation : BaseAsyncOperation, IStartUpOperation
    {
        private readonly IOperationExecutor _operationExecutor;
        private readonly GiftScheduledOperation _giftUpdateScheduler;

        public FacebookStartUpOperation( IOperationExecutor operationExecutor, GiftScheduledOperation giftUpdateScheduler )
        {
            _operationExecutor = operationExecutor;
            _giftUpdateScheduler = giftUpdateScheduler;

        }

        protected override async Task InternalExecute( CancellationToken token )
        {
            await _operationExecutor.StartOperation<GameCenterLoginOperation>().ConfigureAwait(false);

            // Challenges are updated before the regular login step runs.
            await _operationExecutor.StartOperation<UpdateChallengesOperation>();

			await _operationExecutor.StartOperation<LoginOperation>().ConfigureAwait( false );

			await _operationExecutor.StartOperation<InitServerOperation>().ConfigureAwait( false );
			await _operationExecutor.StartOperation<InitSettingsOperation>().ConfigureAwait( false );

			await _operationExecutor.StartOperation<InitializeNotificationsOperation>().ConfigureAwait( false );

            // The payment page is fetched before payments are initialized.
            await _operationExecutor.StartOperation<GetPaymentPageOperation>().ConfigureAwait(false);
            await _operationExecutor.StartOperation<InitializePaymentsOperations>().ConfigureAwait(false);

            await _operationExecutor.StartOperation<TrackInstallationOperation>().ConfigureAwait(false);

            await _operationExecutor.StartOperation<LoadConfigsOperation>().ConfigureAwait( false );

            await _operationExecutor.StartOperation<GoToLobbyOperation>().ConfigureAwait( false );

            // Starting the scheduler last means gift updates begin only once the lobby step has
            // finished.
            _giftUpdateScheduler.Start();
        }
    }
}
