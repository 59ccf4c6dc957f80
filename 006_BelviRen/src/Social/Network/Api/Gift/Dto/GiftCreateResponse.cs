/*
 * Reply to CreateSocialGift, holding only the token string.
 */
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class GiftCreateResponse
    {
        [JsonProperty("token")]
        public string Token;
    }
}
