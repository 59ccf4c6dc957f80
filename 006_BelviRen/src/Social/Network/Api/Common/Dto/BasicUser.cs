/*
 * Minimal user record used in score lists. Score is nullable, so an absent score reads as null,
 * not 0.
 */
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Common.Dto
{
    public class BasicUser
    {

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("userId")]
        public string UserId;

        [JsonProperty("socialId")]
        public string SocialId;

        [JsonProperty("score")]
        public double? Score;
    }
}
