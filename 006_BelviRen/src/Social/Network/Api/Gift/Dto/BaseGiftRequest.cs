/*
 * Adds a time zone id to BaseRequest and serves as the ListGifts request body.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class BaseGiftRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
    }
}
