/*
 * Client for the game service, built the same way as the authorization client: five POST endpoints
 * under one base URI and service name. Each public method runs DoRequest through FuncEx.Make and
 * FuncEx.Do. GetScoreboard is the only call wrapped with a handler, SocialNotAuthorized, while the
 * state, config and collect calls run unwrapped.
 */
using System.Threading.Tasks;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Game.Dto;

namespace BelviRen.Network
{
    public class GameApiService : BaseApiService
    {
        private const string HttpMethod = "POST";
        private const string ServiceName = "game";

        /// <summary>
        /// Read per instance when the fields initialize, so the addresses keep the game URI that
        /// was current when the service was constructed.
        /// </summary>
        private static string BaseUri => NetworkConfig.GameServiceUri;

        private readonly ServiceAddress _getState =
            new ServiceAddress(BaseUri, ServiceName, "getState", HttpMethod);

        private readonly ServiceAddress _getGameConfig =
            new ServiceAddress(BaseUri, ServiceName, "getGameConfig", HttpMethod);

        private readonly ServiceAddress _updateState =
            new ServiceAddress(BaseUri, ServiceName, "updateState", HttpMethod);

        private readonly ServiceAddress _getScoreboard =
            new ServiceAddress(BaseUri, ServiceName, "getScoreboard", HttpMethod);

        private readonly ServiceAddress _collectScoreboard =
            new ServiceAddress(BaseUri, ServiceName, "collectScoreboard", HttpMethod);

        public GameApiService(IHttpClientFactory clientFactory,
                              IJsonSerializer serializer,
                              IExceptionHandlerFacade exceptionHandlerFacade,
                              IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        {
        }

        public Task<StateInfo> GetState(BaseRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Make(() => DoRequest<BaseRequest, StateInfo>(_getState, request)));
        }
        public Task<GetGameConfigResponse> GetGameConfig(GetGameConfigRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Make(() => DoRequest<GetGameConfigRequest, GetGameConfigResponse>(_getGameConfig, request)));
        }
        /// <summary>
        /// Sends a StateRequest and gets back the same StateInfo shape that GetState returns.
        /// </summary>
        public Task<StateInfo> UpdateState(StateRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Make(() => DoRequest<StateRequest, StateInfo>(_updateState, request)));
        }
        public Task<GetScoreBoardResponse> GetScoreboard(BaseRequest request)
        {
            return
                FuncEx.Do(
                        FuncEx.Wrap(
                            FuncEx.Make(() => DoRequest<BaseRequest, GetScoreBoardResponse>(_getScoreboard, request)),
                            ExceptionHandlerFacade.SocialNotAuthorized));
        }

        /// <summary>
        /// The reply is requested as a string, but the signature exposes only Task. Callers can
        /// await completion, but the typed body is not part of the return type.
        /// </summary>
        public Task CollectScoreBoard(BaseRequest request)
        {
            return FuncEx.Do(
                    FuncEx.Make(() => DoRequest<BaseRequest, string>(_collectScoreboard, request)));
        }
    }
}
