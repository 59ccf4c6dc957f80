/*
 * Groups gift id strings under one type; CollectGiftsRequest sends a list of these.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class TypedGifts
    {
        [JsonProperty("type")]
        public string Type;
        [JsonProperty("ids")]
        public List<string> Ids;
    }
}
