/*
 * Request body for the specific event service: the BaseRequest fields plus an event list under
 * "events".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Analytics
{
    public class SpecificClientEventRequest : BaseRequest
    {
        [JsonProperty("events")]
        public List<ClientEventData> Events { get; set; }
    }
}
