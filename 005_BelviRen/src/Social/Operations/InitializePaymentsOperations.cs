/*
 * Starts the payment service. When the service reports that a purchase recovery has finished, this
 * code brings the local profile's gems and lives in line with the server-reported values, saves
 * the profile and sends it to the social service. The handler is attached in the constructor,
 * before InternalExecute calls Inititalize.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Payments;
using BelviRen.Social.Services;
using BelviRen.Utils;
using MetroLog;

namespace BelviRen.Social.Operations
{
	public class InitializePaymentsOperations : BaseAsyncOperation
	{
		private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger<InitializePaymentsOperations>();
		private readonly IPaymentService _paymentService;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly ISocialService _socialService;

		public InitializePaymentsOperations(IPaymentService paymentService, IUserInfoHolder userInfoHolder, ISocialService socialService)
		{
			_paymentService = paymentService;
			_userInfoHolder = userInfoHolder;
			_socialService = socialService;
			_paymentService.OnRecoveryFinished += OnRecoveryFinished;
		}

		protected override Task InternalExecute(CancellationToken token)
		{
			_paymentService.Inititalize();
			return Task.FromResult(NullType.Value);
		}

		private async void OnRecoveryFinished(FinishPurchseResult result)
		{
			if (result.Status == PaymentStatus.Completed || result.Status == PaymentStatus.ProbablyCompleted)
			{
				if (result.UserInfo.Gems.HasValue)
				{
					// The difference is added rather than the value being assigned. For example,
					// server 120 against local 100 gives AddGems(20), while server 90 gives
					// AddGems(-10).
					int added = result.UserInfo.Gems.Value - _userInfoHolder.Profile.Gems;
					_userInfoHolder.Profile.AddGems(added, false);
				}

				if (result.UserInfo.Lives.HasValue)
				{
					int added = result.UserInfo.Lives.Value - _userInfoHolder.Profile.Lives;
					_userInfoHolder.Profile.AddLives(added, false);
				}
			}

			// The profile is saved and sent on every recovery result, including statuses other
			// than Completed or ProbablyCompleted.
			_userInfoHolder.SaveProfile();
			try
			{
				await _socialService.SendProfile().ConfigureAwait(false);
			}
			catch (Exception e)
			{
				// The profile is already saved locally; a failed send is logged, not thrown from the
				// async void handler.
				Log.Error("Sending the profile failed", e);
			}
		}
	}
}
