/*
 * Request body naming the gifts to act on, grouped per type as TypedGifts, plus the caller's time
 * zone id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class CollectGiftsRequest : BaseRequest
    {
        [JsonProperty("gifts")]
        public List<TypedGifts> Gifts;
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
    }
}
