/*
 * Wrapper for the in-app message array sent under the JSON key "list".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Network.Api.InApp.Dto
{
    public class InAppMessageResponse
    {
        [JsonProperty("list")]
        public List<InAppMessage> List;
    }
}
