/*
 * Fetches the payment pages from the server for the current session. GetPaymentPage builds a
 * PaymentPageRequest carrying the session token from ISessionHolder. It wraps the ListPaymentPages
 * call with FuncEx.Make and MaybeEx.Try, so the awaited result comes back as a Maybe of
 * PaymentPageResponse.
 */
using System.Threading.Tasks;
using BelviRen.Communication.ServerModels;
using BelviRen.Communication.UserProgress;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
    public class PaymentPageService : IPaymentPageService
    {
        private readonly Network.PaymentApiService _paymentApi;
        private readonly ISessionHolder _sessionHolder;

        public PaymentPageService(Network.PaymentApiService paymentApi, ISessionHolder sessionHolder)
        {
            _paymentApi = paymentApi;
            _sessionHolder = sessionHolder;
        }

        public async Task<Maybe<PaymentPageResponse>> GetPaymentPage()
        {
            var request = new PaymentPageRequest();
            // The token is read on each call, so a session set after construction is still used.
            request.Session = _sessionHolder.SessionToken;
            var task = MaybeEx.Try(FuncEx.Make(() => _paymentApi.ListPaymentPages(request)));

            return await task.Do().ConfigureAwait(false);
        }
    }
}
