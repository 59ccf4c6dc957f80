/*
 * Runs the startup sequence as staged operations through the operation executor, and each stage
 * waits for the one before it. Login and game-center login run in parallel, then server init runs.
 * After that, the personal-offers and in-app schedulers start and configs load. Once configs are
 * loaded, the payment page, notifications, contests history, in-app action registration and the
 * move to the lobby run together. When all of them finish, payment operations are initialized and
 * the gift scheduler starts.
 */
using System.Threading;
using System.Threading.Tasks;
using MetroLog;
using BelviRen.Common;
using BelviRen.Common.Android.Social.Operations;
using BelviRen.Common.Social.Operations.Contests;
using BelviRen.Common.Social.Operations.InApps;
using BelviRen.Common.Social.Operations.PersonalOffers;

namespace BelviRen.Social.Operations
{
	public class FacebookStartUpOperation : BaseAsyncOperation, IStartUpOperation
	{
		private readonly IOperationExecutor _operationExecutor;
		private readonly GiftScheduledOperation _giftUpdateScheduler;
		private readonly PersonalOffersScheduledOperation _personalOffersUpdateScheduler;
		private readonly InAppsScheduledOperation _inAppsScheduledOperation;
		
		public FacebookStartUpOperation(IOperationExecutor operationExecutor, GiftScheduledOperation giftUpdateScheduler,
		                                PersonalOffersScheduledOperation personalOffersUpdateScheduler, InAppsScheduledOperation inAppsScheduledOperation)
		{
			_operationExecutor = operationExecutor;
			_giftUpdateScheduler = giftUpdateScheduler;
			_personalOffersUpdateScheduler = personalOffersUpdateScheduler;
			_inAppsScheduledOperation = inAppsScheduledOperation;
		}

		protected override async Task InternalExecute(CancellationToken token)
		{
			Task loginOperation = _operationExecutor.StartOperation<LoginOperation>();
			Task gameCenterLoginOperation = _operationExecutor.StartOperation<GameCenterLoginOperation>();

			// Both logins must finish before server init. If either one faults, the await throws
			// and every later stage is skipped.
			await Task.WhenAll(loginOperation, gameCenterLoginOperation).ConfigureAwait(false);

			await _operationExecutor.StartOperation<InitServerOperation>().ConfigureAwait(false);
			
			// The schedulers start after server init but before configs load; their Start calls
			// are not awaited.
			_personalOffersUpdateScheduler.Start();
			_inAppsScheduledOperation.Start();
			
			// This await has no ConfigureAwait(false), so its continuation resumes on the captured
			// context if one exists.
			await _operationExecutor.StartOperation<LoadConfigsOperation>();

			
			Task getPaymentsOffers = _operationExecutor.StartOperation<GetPaymentPageOperation>();
			Task initNotifications = _operationExecutor.StartOperation<InitializeNotificationsOperation>();
			
			Task getContestsHistory = _operationExecutor.StartOperation<GetContestsHistoryOperation>();

			Task registerInAppsActions = _operationExecutor.StartOperation<RegisterInAppActionsOperation>();

			Task goToLobby = _operationExecutor.StartOperation<GoToLobbyOperation>();

			// GoToLobby is awaited together with the others, so payment initialization waits for
			// all five tasks.
			await Task.WhenAll(getPaymentsOffers, initNotifications, getContestsHistory, registerInAppsActions, goToLobby).ConfigureAwait(false);	

			await _operationExecutor.StartOperation<InitializePaymentsOperations>().ConfigureAwait(false);
			
			_giftUpdateScheduler.Start();
			
			// The task is not awaited: this operation completes without waiting for tracking, and
			// a fault in tracking is not observed here.
			_operationExecutor.StartOperation<TrackInstallationOperation>().ConfigureAwait(false);

		}
	}
}
