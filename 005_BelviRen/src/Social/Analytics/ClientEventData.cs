/*
 * One client event: a type and a payload string, stored under the eventType and eventData keys.
 */
using Newtonsoft.Json;

namespace BelviRen.Social.Analytics
{
    public class ClientEventData
    {
        [JsonProperty("eventType")]
        public string EventType;
        
        [JsonProperty("eventData")]
        public string EventData;
    }
}
