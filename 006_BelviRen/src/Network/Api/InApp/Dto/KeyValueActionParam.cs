/*
 * One key/value string pair from an in-app message's actionParams array.
 */
using Newtonsoft.Json;

namespace BelviRen.Network.Api.InApp.Dto
{
    public class KeyValueActionParam
    {
        [JsonProperty("value")]
        public string Value;
        [JsonProperty("key")]
        public string Key;
    }
}
