/*
 * Wrapper for the compensation gifts sent under the JSON key "gifts".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class CompensationListResponse
    {
        [JsonProperty("gifts")]
        public List<CompensationGift> Gifts;
    }
}
