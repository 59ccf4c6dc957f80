/*
 * Exposes the gift service's ten endpoints as POST calls to NetworkConfig.GiftServiceUri. Each
 * method passes its address and request DTO to the inherited DoRequest, with the response type to
 * read back, and runs it through FuncEx.Do. Unlike the in-app service, no Wrap handlers are added
 * around these calls. Several endpoints share request types: collect and cancel by id both take
 * CollectGiftsRequest, and asking and cancelling an ask both take GiftAskRequest.
 */
using System.Threading.Tasks;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Gift.Dto;

namespace BelviRen.Network
{
    public class GiftApiService : BaseApiService
    {
        private const string HttpMethod = "POST";
        private const string ServiceName = "gift";

        /// <summary>
        /// Field initializers run when an instance is built, so each address captures the value of
        /// BaseUri at that moment. A later change to NetworkConfig.GiftServiceUri is not seen by an
        /// existing instance.
        /// </summary>
        private readonly ServiceAddress _createSocialGift = new ServiceAddress(BaseUri, ServiceName, "createSocialGift", HttpMethod);
        private readonly ServiceAddress _askForGifts = new ServiceAddress(BaseUri, ServiceName, "askForGifts", HttpMethod);
        private readonly ServiceAddress _collectGiftById = new ServiceAddress(BaseUri, ServiceName, "collectGiftsById", HttpMethod);
        private readonly ServiceAddress _listCompensations = new ServiceAddress(BaseUri, ServiceName, "listCompensations", HttpMethod);
        private readonly ServiceAddress _listGifts = new ServiceAddress(BaseUri, ServiceName, "listGifts", HttpMethod);
        private readonly ServiceAddress _cancelGiftById = new ServiceAddress(BaseUri, ServiceName, "cancelGiftById", HttpMethod);
        private readonly ServiceAddress _collectSocialGiftByToken = new ServiceAddress(BaseUri, ServiceName, "collectSocialGiftByToken", HttpMethod);
        private readonly ServiceAddress _collectCompensationGiftById = new ServiceAddress(BaseUri, ServiceName, "collectCompensationGiftById", HttpMethod);
        private readonly ServiceAddress _cancelAskForGifts = new ServiceAddress(BaseUri, ServiceName, "cancelAskForGifts", HttpMethod);
        private readonly ServiceAddress _sendGift = new ServiceAddress(BaseUri, ServiceName, "sendGift", HttpMethod);

        public GiftApiService(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestService)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestService)
        { }

        /// <summary>
        /// This must be static because instance field initializers cannot refer to instance
        /// members, so a non-static property would not compile in the address fields above.
        /// </summary>
        private static string BaseUri
        {
            get { return NetworkConfig.GiftServiceUri; }
        }

        /// <summary>
        /// The response carries a Token field, the same field name that SocialGiftCollectRequest
        /// sends to collectSocialGiftByToken.
        /// </summary>
        public Task<GiftCreateResponse> CreateSocialGift(SocialGiftCreateRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<SocialGiftCreateRequest, GiftCreateResponse>(_createSocialGift, request)));
        }

        public Task<string> AskForGifts(GiftAskRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<GiftAskRequest, string>(_askForGifts, request)));
        }

        /// <summary>
        /// Sends gifts grouped by type in CollectGiftsRequest.Gifts and reads back a User.
        /// </summary>
        public Task<User> CollectGiftById(CollectGiftsRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<CollectGiftsRequest, User>(_collectGiftById, request)));
        }

        /// <summary>
        /// Takes a bare BaseRequest. It is the only gift call here whose request type adds no
        /// TimeZoneId field.
        /// </summary>
        public Task<CompensationListResponse> ListCompensations(BaseRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<BaseRequest, CompensationListResponse>(_listCompensations, request)));
        }

        public Task<GiftListResponse> ListGifts(BaseGiftRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<BaseGiftRequest, GiftListResponse>(_listGifts, request)));
        }

        /// <summary>
        /// Uses the same request type and User result as CollectGiftById; only the endpoint
        /// differs.
        /// </summary>
        public Task<User> CancelGiftById(CollectGiftsRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<CollectGiftsRequest, User>(_cancelGiftById, request)));
        }

        public Task<User> CollectSocialGiftByToken(SocialGiftCollectRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<SocialGiftCollectRequest, User>(_collectSocialGiftByToken, request)));
        }

        public Task<User> CollectCompensationGiftById(CompensationCollectRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<CompensationCollectRequest, User>(_collectCompensationGiftById, request)));
        }

        /// <summary>
        /// Reuses GiftAskRequest with the cancelAskForGifts endpoint, and the reply is read as a
        /// string.
        /// </summary>
        public Task<string> CancelAskForGifts(GiftAskRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<GiftAskRequest, string>(_cancelAskForGifts, request)));
        }

        /// <summary>
        /// Carries one gift type and a list of receiver social ids in a single request, and the
        /// reply is read as a string.
        /// </summary>
        public Task<string> SendGift(GiftSendRequest request)
        {
            return FuncEx.Do(FuncEx.Make(() => DoRequest<GiftSendRequest, string>(_sendGift, request)));
        }
    }
}
