/*
 * Request body with a list of social ids and a time zone id, used by both AskForGifts and
 * CancelAskForGifts.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class GiftAskRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
        [JsonProperty("askingSocialIds")]
        public List<string> AskingSocialIds;
    }
}
