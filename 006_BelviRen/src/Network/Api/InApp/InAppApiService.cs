/*
 * Sends the two in-app service calls as POST requests to NetworkConfig.InappServiceUri. Each
 * public method builds a delegate around the inherited DoRequest, which receives the endpoint
 * address, the request DTO and the response type to read back. That delegate is wrapped with two
 * handlers from ExceptionHandlerFacade, and FuncEx.Do then runs it. The addresses are built once
 * per instance and reused on every call.
 */
using System.Threading.Tasks;
using BelviRen.Network.Api.InApp.Dto;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Network.Api.InApp
{
    public class InAppApiService : BaseApiService
    {
        private const string HttpMethod = "POST";
        private const string ServiceName = "inapp";

        /// <summary>
        /// Both addresses share the base URI, service name and POST method, and differ only in the
        /// endpoint name.
        /// </summary>
        private readonly ServiceAddress _listInAppsAddress = new ServiceAddress(NetworkConfig.InappServiceUri, ServiceName, "listInApps", HttpMethod);
        private readonly ServiceAddress _lastSeenAddress = new ServiceAddress(NetworkConfig.InappServiceUri, ServiceName, "updateUserLastSeenInApp", HttpMethod);

        public InAppApiService(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        { }

        public async Task<InAppMessageResponse> ListInApps(InAppMessageListRequest request)
        {
            return await FuncEx.Do(FuncEx
                .Make(() => DoRequest<InAppMessageListRequest, InAppMessageResponse>(_listInAppsAddress, request))
                .Wrap(ExceptionHandlerFacade.RetryWhenNoInternet)
                .Wrap(ExceptionHandlerFacade.RetryWhenServerError));
        }

        /// <summary>
        /// The response type is string, so no DTO is read back for this call.
        /// </summary>
        public async Task<string> UpdateUserLastSeenInApp(UserLastSeenInAppRequest request)
        {
            return await FuncEx.Do(FuncEx
                .Make(() => DoRequest<UserLastSeenInAppRequest, string>(_lastSeenAddress, request))
                .Wrap(ExceptionHandlerFacade.RetryWhenNoInternet)
                .Wrap(ExceptionHandlerFacade.RetryWhenServerError));
        }
        
    }
}
