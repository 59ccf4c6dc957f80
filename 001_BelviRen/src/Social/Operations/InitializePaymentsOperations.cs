/*
 * Starts the payment service. When it finishes recovering purchases, the local gem count is
 * brought in line with the server's, and the profile is saved and sent. The constructor subscribes
 * the handler to OnRecoveryFinished before InternalExecute calls Inititalize, so a recovery result
 * raised during initialization still reaches it.
 */
using BelviRen.Payments;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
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

        public InitializePaymentsOperations(IPaymentService paymentService, IUserInfoHolder userInfoHolder,
                                            ISocialService socialService)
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
                int? gemsCount = result.UserInfo.Gems;
                if (gemsCount != null)
                {
                    // The server count is applied as a difference. For example, with 120 gems
                    // reported and 100 local, AddGems(20, false) brings the profile to 120; a
                    // lower server count gives a negative diff.
                    int diff = result.UserInfo.Gems.Value - _userInfoHolder.Profile.Gems;
                    _userInfoHolder.Profile.AddGems(diff, false);
                }
            }
            // The profile is saved and sent for every recovery status, including statuses that are
            // not completed.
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
