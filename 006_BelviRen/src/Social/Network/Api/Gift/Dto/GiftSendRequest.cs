/*
 * SendGift request body with one gift type string, a list of receiver social ids and the time zone
 * id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class GiftSendRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
        [JsonProperty("type")]
        public string Type;
        [JsonProperty("receiverSocialIds")]
        public List<string> ReceiverSocialIds;
    }
}
