/*
 * CreateSocialGift request body naming the gift type, alongside the time zone id.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class SocialGiftCreateRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
        [JsonProperty("giftType")]
        public string GiftType;
    }
}
