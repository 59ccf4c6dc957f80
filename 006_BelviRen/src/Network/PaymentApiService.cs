/*
 * Sends the payment calls to the server. Each public method hands DoRequest one of six fixed
 * endpoints and its request, with the reply type as the second type argument, then wraps the call
 * with FuncEx.Make and runs it through FuncEx.Do. All six endpoints share the service name
 * "payment" and the method "POST", so they differ only in their rest path.
 */
using System.Threading.Tasks;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Network
{
    /// <summary>
    /// Client of the payment service: the shop's payment pages, the personal offers, and the server
    /// side of a purchase (start, finish, cancel). Every endpoint is sent as a POST.
    /// </summary>
    public class PaymentApiService : BaseApiService
    {
        private const string HttpMethod = "POST";
        private const string ServiceName = "payment";

        private static string BaseUri => NetworkConfig.PaymentServiceUri;

        private readonly ServiceAddress _listPaymentPages = new ServiceAddress(BaseUri, ServiceName, "listPaymentPages", HttpMethod);
        private readonly ServiceAddress _listPersonalOffers = new ServiceAddress(BaseUri, ServiceName, "listPersonalOffers", HttpMethod);
        private readonly ServiceAddress _trackPersonalOffer = new ServiceAddress(BaseUri, ServiceName, "trackPersonalOffer", HttpMethod);
        private readonly ServiceAddress _startPurchase = new ServiceAddress(BaseUri, ServiceName, "startPurchase", HttpMethod);
        private readonly ServiceAddress _finishPurchase = new ServiceAddress(BaseUri, ServiceName, "finishPurchase", HttpMethod);
        private readonly ServiceAddress _cancelPurchase = new ServiceAddress(BaseUri, ServiceName, "cancelPurchase", HttpMethod);

        public PaymentApiService(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        { }

        public Task<PaymentPageResponse> ListPaymentPages(PaymentPageRequest request)
        {
            // The request type and reply type must match what the endpoint expects, because they
            // are given explicitly here rather than inferred.
            return FuncEx.Do(FuncEx.Make(() => DoRequest<PaymentPageRequest, PaymentPageResponse>(_listPaymentPages, request)));
        }

        public Task<PersonalOfferResponse> ListPersonalOffers(PersonalOfferRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<PersonalOfferRequest, PersonalOfferResponse>(_listPersonalOffers, request)));
        }

        public Task<PersonalOfferResponse> TrackPersonalOffer(PersonalOfferTrackRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<PersonalOfferTrackRequest, PersonalOfferResponse>(_trackPersonalOffer, request)));
        }

        public Task<PurchaseTransaction> StartPurchase(StartPurchaseRequest request)
        {
            // The TransactionId in the reply is the value that FinishPurchaseRequest.TransactionId
            // or CancelPurchaseRequest.PurchaseTransactionId later carries for this purchase.
            return FuncEx.Do(FuncEx.Make(() => DoRequest<StartPurchaseRequest, PurchaseTransaction>(_startPurchase, request)));
        }

        public Task<FinishedPurchase> FinishPurchase(FinishPurchaseRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<FinishPurchaseRequest, FinishedPurchase>(_finishPurchase, request)));
        }

        /// <summary>
        /// The reply is read as a plain string.
        /// </summary>
        public Task<string> CancelPurchase(CancelPurchaseRequest request)
        {
            // The reply type is string, so the caller receives the reply as it is rather than as a
            // parsed object.
            return FuncEx.Do(FuncEx.Make(() => DoRequest<CancelPurchaseRequest, string>(_cancelPurchase, request)));
        }
    }
}
