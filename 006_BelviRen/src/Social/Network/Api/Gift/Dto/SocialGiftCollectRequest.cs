/*
 * Request body for collecting a social gift by token, with the caller's time zone id.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class SocialGiftCollectRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
        [JsonProperty("token")]
        public string Token;
    }
}
