/*
 * Holds one in-app message entry as Newtonsoft.Json reads it. Each field is bound to a camelCase
 * key by JsonProperty, so renaming a C# field does not change the wire format.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Network.Api.InApp.Dto
{
    public class InAppMessage
    {
        [JsonProperty("resourceType")]
        public string ResourceType;
        [JsonProperty("resourceLocation")]
        public string ResourceLocation;
        [JsonProperty("appearanceType")]
        public string AppearanceType;
        [JsonProperty("appearanceLocation")]
        public string AppearanceLocation;
        [JsonProperty("action")]
        public string Action;
        [JsonProperty("actionParams")]
        public List<KeyValueActionParam> ActionParams;
        /// <summary>
        /// The time bounds, flag and Id are nullable, so a missing key leaves null rather than zero
        /// or false. The millisecond values are kept raw, with no conversion here.
        /// </summary>
        [JsonProperty("endTimeMillisUtc")]
        public long? EndTimeMillisUtc;
        [JsonProperty("startTimeMillisUtc")]
        public long? StartTimeMillisUtc;
        [JsonProperty("useClientTimeZone")]
        public bool? UseClientTimeZone;
        [JsonProperty("id")]
        public int? Id;
    }
}
