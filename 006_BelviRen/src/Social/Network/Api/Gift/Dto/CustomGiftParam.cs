/*
 * One key/value string pair from a gift's customParams; it has the same shape as
 * KeyValueActionParam.
 */
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class CustomGiftParam
    {
        [JsonProperty("value")]
        public string Value;
        [JsonProperty("key")]
        public string Key;
    }
}
