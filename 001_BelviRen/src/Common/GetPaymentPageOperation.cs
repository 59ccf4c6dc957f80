/*
 * Requests the payment page from the server. When Do hands the response to UpdatePaymentPage, the
 * page is stored in the shared IPaymentPageHolder, where other code reads it.
 */
using BelviRen.Network;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Common
{
    public class GetPaymentPageOperation : BaseAsyncOperation
    {
        private readonly IPaymentPageService _paymentPageService;
        private readonly IPaymentPageHolder _paymentPageHolder;

        public GetPaymentPageOperation(IPaymentPageService paymentPageService, IPaymentPageHolder paymentPageHolder)
        {
            _paymentPageService = paymentPageService;
            _paymentPageHolder = paymentPageHolder;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // With ConfigureAwait(false), the continuation, and so the holder update, may run on a
            // thread-pool thread rather than the caller's context.
            var resp = await _paymentPageService.GetPaymentPage().ConfigureAwait(false);
            resp.Do(UpdatePaymentPage);
        }

        private void UpdatePaymentPage(PaymentPageResponse resp)
        {
            _paymentPageHolder.PaymentPage = resp.PaymentPage;
        }

    }
}
