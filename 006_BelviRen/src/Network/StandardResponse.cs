/*
 * Generic reply envelope that holds a typed payload under data and a RequestError under error.
 */
using Newtonsoft.Json;

namespace BelviRen.Network
{
    public sealed class StandardResponse<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("error")]
        public RequestError Error { get; set; }
    }
}
