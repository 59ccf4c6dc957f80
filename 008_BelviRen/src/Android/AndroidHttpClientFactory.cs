/*
 * Creates HttpClient instances for the network layer. Each call wraps a new platform
 * HttpClientHandler in an AdvancedHttpMessageHandler, builds an AdvancedHttpClient around it and
 * applies the timeout from the shared parameters.
 */
using System.Net.Http;
using BelviRen.Network;

namespace BelviRen.Android
{
    public class AndroidHttpClientFactory : IHttpClientFactory
    {
        private readonly HttpClientParams _parameters;

        public AndroidHttpClientFactory( HttpClientParams parameters )
        {
            _parameters = parameters;
        }

        public HttpClient CreateHttpClient()
        {
            return new AdvancedHttpClient( CreateHandler( _parameters ) ) { Timeout = _parameters.TimeOut };
        }

        protected AdvancedHttpMessageHandler CreateHandler( HttpClientParams args )
        {
            var androidHandler = new HttpClientHandler();
            return new AdvancedHttpMessageHandler( androidHandler );
        }
    }
}
