using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;

namespace BelviRen.Network
{
    /// <summary>
    /// Base of the clients of the server's services. DoRequest sends a request to a ServiceAddress
    /// and returns the data of the StandardResponse reply. Through the exception handler facade a
    /// lost connection or a timeout becomes a NoInternetException, an error in the reply a
    /// ServerException and then the exception mapped to its name, and an expired session is renewed
    /// and the request sent once more. A reply that cannot be read is a ParseException.
    /// </summary>
    public abstract class BaseApiService
    {
        private readonly ApiRequestService _requestService;
        private readonly IRequestSettings _requestSettings;

        protected BaseApiService(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade)
            : this(clientFactory, serializer, exceptionHandlerFacade, new RequestSettings())
        {
        }

        protected BaseApiService(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestSettings)
        {
            _requestService = new ApiRequestService(serializer, clientFactory);
            _requestSettings = requestSettings;
            ExceptionHandlerFacade = exceptionHandlerFacade;
        }

        protected IExceptionHandlerFacade ExceptionHandlerFacade { get; private set; }

        /// <summary>
        /// The session handler is outermost, so the repeat it makes with the new session goes
        /// through the other two again.
        /// </summary>
        protected Task<TResponse> DoRequest<TRequest, TResponse>(ServiceAddress address, TRequest request)
        {
            return FuncEx.Do(
                FuncEx.Wrap(
                    FuncEx.Wrap(
                        FuncEx.Make<TResponse, TRequest>(req => ExceptionHandlerFacade.NoInternet(() => Send<TResponse>(address, req))),
                        ExceptionHandlerFacade.ServerError),
                    ExceptionHandlerFacade.SesionExpired),
                request);
        }

        private async Task<TResponse> Send<TResponse>(ServiceAddress address, object request)
        {
            var retrying = _requestSettings.GetRetryingParams(address.ServiceName, address.RestPath);
            var timeout = _requestSettings.GetRequestTimeout(address.ServiceName, address.RestPath);
            StandardResponse<TResponse> reply;
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    reply = await _requestService.DoRequest<StandardResponse<TResponse>>(address, request, CancellationToken.None, timeout).ConfigureAwait(false);
                    break;
                }
                catch (WebException) when (attempt < retrying.Attempts)
                {
                }
                await Task.Delay(retrying.Delay).ConfigureAwait(false);
            }
            if (reply == null)
            {
                throw new ParseException("Server returned an empty reply.", null);
            }
            if (reply.Error != null)
            {
                throw new ServerException(reply.Error);
            }
            return reply.Data;
        }
    }
}
