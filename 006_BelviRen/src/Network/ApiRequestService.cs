using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Network
{
    /// <summary>
    /// Sends one request to a ServiceAddress and reads the reply. A reply with an error status
    /// becomes a ServerException, carrying the error of its StandardResponse body when it has one;
    /// a reply that cannot be read as T becomes a ParseException.
    /// </summary>
    public class ApiRequestService
    {
        private readonly ISerializer _serializer;
        private readonly IHttpClientFactory _httpClientFactory;

        public ApiRequestService(ISerializer serializer, IHttpClientFactory httpClientFactory)
        {
            _serializer = serializer;
            _httpClientFactory = httpClientFactory;
        }

        public async Task<T> DoRequest<T>(ServiceAddress address, object dto, CancellationToken token, TimeSpan timeout)
        {
            string body;
            using (var client = _httpClientFactory.CreateHttpClient())
            using (var message = new HttpRequestMessage(new HttpMethod(address.HttpMethod), address.Uri))
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                message.Content = _serializer.SerializeContent(dto);
                foreach (var header in address.Headers)
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                // A timeout cancels the request, which the caller sees as TaskCanceledException.
                timeoutSource.CancelAfter(timeout);
                HttpResponseMessage response;
                try
                {
                    response = await client.SendAsync(message, timeoutSource.Token).ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    // The exception handler facade knows a lost connection by WebException.
                    throw new WebException(ex.Message, ex);
                }
                using (response)
                {
                    body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new ServerException(ReadError(body) ?? new RequestError { Code = (int)response.StatusCode, Message = response.ReasonPhrase });
                    }
                }
            }
            try
            {
                return _serializer.Deserialize<T>(body);
            }
            catch (Exception ex)
            {
                throw new ParseException("Server returned data that cannot be parsed: " + body, ex);
            }
        }

        private RequestError ReadError(string body)
        {
            try
            {
                var reply = _serializer.Deserialize<StandardResponse<object>>(body);
                return reply == null ? null : reply.Error;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
