/*
 * Request body for collecting compensation gifts by id. The ids are nullable longs, matching the
 * nullable Id in CompensationGift.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class CompensationCollectRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
        [JsonProperty("giftIds")]
        public List<long?> GiftIds;
    }
}
