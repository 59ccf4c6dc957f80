/*
 * Typed client for the contests service: each public method sends one request DTO to a named
 * endpoint and returns the matching response DTO as a task. The fields build the endpoint
 * addresses once per instance, and each method hands a lambda over its address and request to the
 * inherited DoRequest. The lambda is passed through FuncEx before the resulting task is returned.
 * Only GetContestResultAndWinners and GetContestHistory add the two ExceptionHandlerFacade retry
 * layers; the other eight methods use the bare FuncEx.Make lambda.
 */
using System.Collections.Generic;
using System.Net.Http;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Network.Http;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Network.Utils;

namespace BelviRen.Network.Api.Contests
{
    public class ContestsApiService : BaseApiService
    {
        /// <summary>
        /// Read once for each field initializer below, so every address captures the contests URI
        /// that NetworkConfig holds when this service is constructed; a later change to
        /// NetworkConfig does not reach an existing instance.
        /// </summary>
        private static string BaseUri => NetworkConfig.ContestsServiceUri;
        /// <summary>
        /// The verb is sent as a string for every endpoint, so all ten calls are POSTs. The request
        /// DTO is therefore a body, not query parameters.
        /// </summary>
        private const string HttpMethod = "POST";
        private const string ServiceName = "contests";

        /// <summary>
        /// Every address is built from the same base URI, service name and verb, differing only in
        /// the endpoint name, and each passes an empty key/value array.
        /// </summary>
        private readonly ServiceAddress _getContestWinners =
            new ServiceAddress(BaseUri, ServiceName, "getContestWinners", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _getContestResultAndWinners =
            new ServiceAddress(BaseUri, ServiceName, "getContestResultAndWinners", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _getOpponents =
            new ServiceAddress(BaseUri, ServiceName, "getOpponents", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _getRunningContestByMachine =
            new ServiceAddress(BaseUri, ServiceName, "getRunningContestByMachine", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _getContestResult =
            new ServiceAddress(BaseUri, ServiceName, "getContestResult", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _getRunningContests =
            new ServiceAddress(BaseUri, ServiceName, "getRunningContests", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _getContestsSchedule =
            new ServiceAddress(BaseUri, ServiceName, "getContestsSchedule", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _getContestHistory =
            new ServiceAddress(BaseUri, ServiceName, "getContestHistory", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _collectPoints =
            new ServiceAddress(BaseUri, ServiceName, "collectPoints", HttpMethod, new KeyValuePair<string, string>[0]);

        private readonly ServiceAddress _collectPointsAndGetOpponents =
            new ServiceAddress(BaseUri, ServiceName, "collectPointsAndGetOpponents", HttpMethod, new KeyValuePair<string, string>[0]);

        public ContestsApiService(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        {
        }

        /// <summary>
        /// Resolves to a ContestWinners holding the prize list and winner list for the contest id
        /// in the request.
        /// </summary>
        public System.Threading.Tasks.Task<ContestWinners> GetContestWinners(GetContestWinnersRequest request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<GetContestWinnersRequest, ContestWinners>(_getContestWinners, request)));
        }

        /// <summary>
        /// Reuses GetContestWinnersRequest, so only a contest id is sent. Make builds the lambda,
        /// the first Wrap adds RetryWhenNoInternet and the outer Wrap adds RetryWhenServerError
        /// around that; reordering the Wraps changes which handler sits outermost.
        /// </summary>
        public System.Threading.Tasks.Task<GetContestResultAndWinners> GetContestResultAndWinners(GetContestWinnersRequest request)
        {
            return FuncEx.Do(
                FuncEx.Wrap(
                FuncEx.Wrap(
                FuncEx.Make(
                    () => DoRequest<GetContestWinnersRequest, GetContestResultAndWinners>(_getContestResultAndWinners, request)), ExceptionHandlerFacade.RetryWhenNoInternet), ExceptionHandlerFacade.RetryWhenServerError));
        }

        /// <summary>
        /// Shares its OpponentsAndPrize response type with CollectPointsAndGetOpponents, so callers
        /// can handle both results with the same code.
        /// </summary>
        public System.Threading.Tasks.Task<OpponentsAndPrize> GetOpponents(GetOpponentsRequest request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<GetOpponentsRequest, OpponentsAndPrize>(_getOpponents, request)));
        }

        /// <summary>
        /// The request carries a numeric machine id, while DetailedContestInfo.Machines lists
        /// machines as strings.
        /// </summary>
        public System.Threading.Tasks.Task<GetRunningContestsByMachineResponse> GetRunningContestByMachine(GetRunningContestsByMachine request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<GetRunningContestsByMachine, GetRunningContestsByMachineResponse>(_getRunningContestByMachine, request)));
        }

        public System.Threading.Tasks.Task<GetContestResultResponse> GetContestResult(GetContestResult request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<GetContestResult, GetContestResultResponse>(_getContestResult, request)));
        }

        /// <summary>
        /// Sends only the common BaseRequest fields; the same is true of GetContestsSchedule and
        /// GetContestHistory.
        /// </summary>
        public System.Threading.Tasks.Task<DetailedContestInfoCollection> GetRunningContests(BaseRequest request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<BaseRequest, DetailedContestInfoCollection>(_getRunningContests, request)));
        }

        public System.Threading.Tasks.Task<ContestsSchedule> GetContestsSchedule(BaseRequest request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<BaseRequest, ContestsSchedule>(_getContestsSchedule, request)));
        }

        /// <summary>
        /// Built with the same two Wrap layers and order as GetContestResultAndWinners.
        /// </summary>
        public System.Threading.Tasks.Task<UserContestHistoryCollection> GetContestHistory(BaseRequest request)
        {
            return FuncEx.Do(
                FuncEx.Wrap(
                FuncEx.Wrap(
                FuncEx.Make(
                    () => DoRequest<BaseRequest, UserContestHistoryCollection>(_getContestHistory, request)), ExceptionHandlerFacade.RetryWhenNoInternet), ExceptionHandlerFacade.RetryWhenServerError));
        }

        /// <summary>
        /// Sends an index and count and resolves to a response whose only field is the Updated
        /// flag.
        /// </summary>
        public System.Threading.Tasks.Task<CollectPointsResponse> CollectPoints(CollectPoints request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<CollectPoints, CollectPointsResponse>(_collectPoints, request)));
        }

        /// <summary>
        /// The request extends GetOpponentsRequest, so range and contest id travel alongside the
        /// index and count in one call.
        /// </summary>
        public System.Threading.Tasks.Task<OpponentsAndPrize> CollectPointsAndGetOpponents(CollectPointsAndGetOpponentsRequest request)
        {
            return FuncEx.Do(
                FuncEx.Make(
                    () => DoRequest<CollectPointsAndGetOpponentsRequest, OpponentsAndPrize>(_collectPointsAndGetOpponents, request)));
        }
    }
}
