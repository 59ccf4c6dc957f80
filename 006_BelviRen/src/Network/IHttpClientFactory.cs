/*
 * Hands out the HttpClient instances used for network calls.
 */
using System.Net.Http;

namespace BelviRen.Network
{
	public interface IHttpClientFactory
	{
		HttpClient CreateHttpClient();
	}
}
