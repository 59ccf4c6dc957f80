/*
 * Builds HTTP clients for Android: each call creates a new AdvancedHttpClient on a fresh
 * HttpClientHandler wrapped in CompressedHttpClientHandler, so clients share no handler.
 */
using System.Net.Http;
using BelviRen.Network;
using BelviRen.Common;

namespace BelviRen.Android.Common
{
    public class AndroidHttpClientFactory: IHttpClientFactory
    {
        public AndroidHttpClientFactory()
        {
        }

        public HttpClient CreateHttpClient ()
        {
            var client = new AdvancedHttpClient (CreateHandler());

            return client;
        }

        protected HttpMessageHandler CreateHandler ()
        {
            var handler = new HttpClientHandler ();
            var compressedHandler = new CompressedHttpClientHandler (handler);
            return compressedHandler;
        }
    }
}
