/*
 * Request body for updating the last in-app message a user saw, adding time zone, message id and
 * timestamp to the BaseRequest fields.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Network.Api.InApp.Dto
{
    public class UserLastSeenInAppRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
        [JsonProperty("inAppId")]
        public int? InAppId;
        [JsonProperty("lastSeenTimestamp")]
        public long? LastSeenTimestamp;
    }
}
