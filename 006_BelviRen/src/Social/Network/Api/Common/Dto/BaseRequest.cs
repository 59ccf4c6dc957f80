/*
 * Base of the request DTOs, adding the session key that every derived request serializes.
 */
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Common.Dto
{
    public class BaseRequest
    {
        [JsonProperty("session")]
        public string Session;
    }
}
