/*
 * Message handler that asks for compressed responses and swaps a compressed body for a
 * decompressing content wrapper before the response reaches the caller. It sits in front of an
 * inner handler and changes both the outgoing request and the returned response.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Network
{
    public class CompressedHttpClientHandler : DelegatingHandler
    {
        public CompressedHttpClientHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
            
        }
        
        /// <summary>
        /// Adds deflate and gzip to Accept-Encoding on every send, then checks Content-Encoding.
        /// Deflate is tested first, so a response listing both is wrapped as deflate only. Each
        /// wrapper gets the raw stream and the original content headers. A response with neither
        /// encoding is returned unchanged.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

            var response = await base.SendAsync(request, cancellationToken);

            if (response.Content.Headers.ContentEncoding.Contains("deflate"))
            {
                var stream = await response.Content.ReadAsStreamAsync();
                response.Content =
                    new DeflateHttpContent(stream, response.Content.Headers);
            }
            else if (response.Content.Headers.ContentEncoding.Contains("gzip"))
            {
                var stream = await response.Content.ReadAsStreamAsync();
                response.Content =
                    new GZipHttpContent(stream, response.Content.Headers);
            }

            return response;
        }
    }
}
