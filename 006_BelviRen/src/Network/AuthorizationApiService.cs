using System.Threading.Tasks;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Network
{
    public class AuthorizationApiService : BaseApiService
    {
        /// <summary>
        /// Every endpoint of this service is called with POST, including plain reads.
        /// </summary>
        private const string HttpMethod = "POST";
        private const string ServiceName = "authorization";

        /// <summary>
        /// Read on each access, so every address below takes the URI current when the service is
        /// constructed.
        /// </summary>
        private static string BaseUri => NetworkConfig.AuthorizationServiceUri;

        /// <summary>
        /// Field initializers run per instance, so each service object builds its own set of
        /// addresses.
        /// </summary>
        private readonly ServiceAddress _authorize =
            new ServiceAddress(BaseUri, ServiceName, "authorize", HttpMethod);

        private readonly ServiceAddress _getSpecialClientConfigProperties =
            new ServiceAddress(BaseUri, ServiceName, "getSpecialClientConfigProperties", HttpMethod);

        private readonly ServiceAddress _trackInstallSource =
            new ServiceAddress(BaseUri, ServiceName, "trackInstallSource", HttpMethod);

        private readonly ServiceAddress _updateSocialAuthorization =
            new ServiceAddress(BaseUri, ServiceName, "updateSocialAuthorization", HttpMethod);

        private readonly ServiceAddress _createTestSession =
            new ServiceAddress(BaseUri, ServiceName, "createTestSession", HttpMethod);

        public AuthorizationApiService(IHttpClientFactory clientFactory,
                                       IJsonSerializer serializer,
                                       IExceptionHandlerFacade exceptionHandlerFacade,
                                       IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        {
        }

        /// <summary>
        /// Sign-in is wrapped only with the SocialNotAuthorized handler, so it is not retried on
        /// lost connection or server errors.
        /// </summary>
        public Task<AuthorizationInfo> Authorize(AuthorizeRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Wrap(
                            FuncEx.Make(() => DoRequest<AuthorizeRequest, AuthorizationInfo>(_authorize, request)),
                            ExceptionHandlerFacade.SocialNotAuthorized));
        }
        public Task<ClientConfigResponse> GetSpecialClientConfigProperties(BaseRequest request)
        {
            // The inner wrap handles a missing connection, and the outer wrap handles server
            // errors around that, so both cases are retried.
            return
                FuncEx.Do(
                        FuncEx.Wrap(
                            FuncEx.Wrap(
                            FuncEx.Make(() => DoRequest<BaseRequest, ClientConfigResponse>(_getSpecialClientConfigProperties, request)),
                            ExceptionHandlerFacade.RetryWhenNoInternet),
                            ExceptionHandlerFacade.RetryWhenServerError));
        }
        public Task<string> TrackInstallSource(TrackInstallationRequest request)
        {
            // Wrapped the same way as the client config call: retried on lost connection and on
            // server errors.
            return
                FuncEx.Do(
                        FuncEx.Wrap(
                            FuncEx.Wrap(
                            FuncEx.Make(() => DoRequest<TrackInstallationRequest, string>(_trackInstallSource, request)),
                            ExceptionHandlerFacade.RetryWhenNoInternet),
                            ExceptionHandlerFacade.RetryWhenServerError));
        }
        /// <summary>
        /// No handler is wrapped around this call, so any failure reaches the caller unchanged.
        /// </summary>
        public Task<string> UpdateSocialAuthorization(UpdateSocialAuthorizationRequest request)
        {
            var result = FuncEx.Do(FuncEx.Make(() => DoRequest<UpdateSocialAuthorizationRequest, string>(_updateSocialAuthorization, request)));

            return result;
        }

        /// <summary>
        /// No handler is wrapped around this call, so any failure reaches the caller unchanged.
        /// </summary>
        public Task<CreateTestSessionResponse> CreateTestSession(CreateTestSessionRequest request)
        {
            var result = FuncEx.Do(FuncEx.Make(() => DoRequest<CreateTestSessionRequest, CreateTestSessionResponse>(_createTestSession, request)));

            return result;
        }
    }
}
