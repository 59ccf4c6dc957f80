/*
 * Request body for listing in-app messages, adding time zone, resolution and push name to the
 * BaseRequest fields.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Network.Api.InApp.Dto
{
    public class InAppMessageListRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
        [JsonProperty("resolution")]
        public string Resolution;
        [JsonProperty("pushName")]
        public string PushName;
    }
}
