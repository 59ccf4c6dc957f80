/*
 * ListGifts reply, with gift entries plus three string lists. Any of these lists is null when its
 * key is absent from the JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class GiftListResponse
    {
        [JsonProperty("gifts")]
        public List<Gift> Gifts;
        [JsonProperty("askedList")]
        public List<string> AskedList;
        [JsonProperty("sentList")]
        public List<string> SentList;
        [JsonProperty("askingList")]
        public List<string> AskingList;
    }
}
