/*
 * Fetches the payment pages and stores the "gems" and "lives" pages in the shared holder. When the
 * fetch returns no value, only the lives page is cleared and the gems page keeps whatever it held
 * before.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;

namespace BelviRen.Common
{
    public class GetPaymentPageOperation : BaseAsyncOperation
    {
        private readonly IPaymentPageService _paymentPageService;
        private readonly IPaymentPageHolder _paymentPageHolder;
        private const string GemsPageType = "gems";
        private const string LivesPageType = "lives";

        public GetPaymentPageOperation(IPaymentPageService paymentPageService, IPaymentPageHolder paymentPageHolder)
        {
            _paymentPageService = paymentPageService;
            _paymentPageHolder = paymentPageHolder;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // Because of ConfigureAwait(false), the holder updates below may run on a thread-pool
            // thread.
            var paymentPageMaybe = await _paymentPageService.GetPaymentPages().ConfigureAwait(false);
            if (paymentPageMaybe.HasValue)
            {
                UpdatePaymentPage(paymentPageMaybe.Value);
            }
            else
            {
                ClearLivesPaymentPage();
            }
        }

        private void UpdatePaymentPage(PaymentPageResponse resp)
        {
            // Each page is the first entry of its type. It becomes null when no entry matches or
            // when PaymentPages is null.
            _paymentPageHolder.GemsPaymentPage = resp.PaymentPages?.FirstOrDefault(page => page.Type == GemsPageType);
            _paymentPageHolder.LivesPaymentPage = resp.PaymentPages?.FirstOrDefault(page => page.Type == LivesPageType);
        }

        private void ClearLivesPaymentPage()
        {
            _paymentPageHolder.LivesPaymentPage = null;
        }
    }
}
