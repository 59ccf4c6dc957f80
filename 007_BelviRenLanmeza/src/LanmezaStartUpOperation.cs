/*
 * Runs app startup in stages. Operations within a stage start together and are joined with
 * Task.WhenAll, while the stages run one after another. Sign-in and game-center sign-in come
 * first, then server init, then configs, then a group that includes entering the lobby, then
 * payments. Schedulers are started between stages once their prerequisites finish, and
 * installation tracking is started last without being awaited.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Common;
using BelviRen.Common.Social.Operations.Contests;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Analytics;
using BelviRen.Common.Social;
using BelviRen.Common.Social.Operations.InApps;
using BelviRen.Common.Social.Operations.PersonalOffers;
using System.Threading;
using BelviRen.Common.Android.Social.Operations;

namespace BelviRen.Lanmeza
{
    public class LanmezaStartUpOperation : BaseAsyncOperation, IStartUpOperation
    {
        private readonly IOperationExecutor _operationExecutor;
        private readonly GiftScheduledOperation _giftUpdateScheduler;
        private readonly UserActivityScheduledOperation _userActivityScheduler;
        private readonly PersonalOffersScheduledOperation _personalOffersUpdateScheduler;
        private readonly InAppsScheduledOperation _inAppsScheduledOperation;

        public LanmezaStartUpOperation(IOperationExecutor operationExecutor, GiftScheduledOperation giftUpdateScheduler, UserActivityScheduledOperation userActivityScheduler,
            PersonalOffersScheduledOperation personalOffersUpdateScheduler, InAppsScheduledOperation inAppsScheduledOperation)
        {
            _operationExecutor = operationExecutor;
            _giftUpdateScheduler = giftUpdateScheduler;
            _personalOffersUpdateScheduler = personalOffersUpdateScheduler;
            _inAppsScheduledOperation = inAppsScheduledOperation;
            _userActivityScheduler = userActivityScheduler;
        }
					 
		protected override async Task InternalExecute(CancellationToken token)
        {
            var loginTask = _operationExecutor.StartOperation<LoginOperation>();
            var gameCenterLoginTask = _operationExecutor.StartOperation<GameCenterLoginOperation>();
			// If either sign-in task faults, awaiting WhenAll throws and none of the later stages
			// run.
			await Task.WhenAll(loginTask, gameCenterLoginTask).ConfigureAwait(false);
            await _operationExecutor.StartOperation<InitServerOperation>().ConfigureAwait(false);
            
            // These two schedulers start once the server is initialised, before configs load.
            _personalOffersUpdateScheduler.Start();
            _inAppsScheduledOperation.Start();

			await _operationExecutor.StartOperation<LoadConfigsOperation>().ConfigureAwait(false);

            var getPaymentPageTask = _operationExecutor.StartOperation<GetPaymentPageOperation>();
            var initializeNotificationsTask = _operationExecutor.StartOperation<InitializeNotificationsOperation>();
            var getContestsListTask = _operationExecutor.StartOperation<GetContestsHistoryOperation>();
            var registerInAppActionsTask = _operationExecutor.StartOperation<RegisterInAppActionsLanmezaOperation>();

            // The lobby operation runs alongside the other four rather than after them, so they do
            // not hold it back.
            var goToLobbyTask = _operationExecutor.StartOperation<GoToLobbyOperation>();
			
			await Task.WhenAll(getPaymentPageTask, initializeNotificationsTask, registerInAppActionsTask, goToLobbyTask, getContestsListTask).ConfigureAwait(false);

			// Starts only after the whole group above, including the payment page request, has
			// completed.
			await _operationExecutor.StartOperation<InitializePaymentsOperations>().ConfigureAwait(false);
            
            // Gift and activity schedulers start last, after payments are initialised.
            _giftUpdateScheduler.Start();
            _userActivityScheduler.Start();

            // Not awaited, so InternalExecute can complete while installation tracking is still
            // running, and its failures do not reach this method.
            _operationExecutor.StartOperation<TrackInstallationOperation>().ConfigureAwait(false);
        }		
	}
}
