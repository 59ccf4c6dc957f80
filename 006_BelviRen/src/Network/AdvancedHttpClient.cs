using System.Net.Http;

namespace BelviRen.Network
{
    /// <summary>
    /// The client that the Android factory hands out over its handler chain.
    /// </summary>
    public class AdvancedHttpClient : HttpClient
    {
        public AdvancedHttpClient(HttpMessageHandler handler) : base(handler)
        {
        }
    }
}
