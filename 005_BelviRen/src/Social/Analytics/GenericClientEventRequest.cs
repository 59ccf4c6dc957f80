/*
 * Request body for the generic event service: a table name, a column schema string and rows of raw
 * values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Social.Analytics
{
    public class GenericClientEventRequest
    {
        [JsonProperty("table")]
        public string Table { get; set; }
        [JsonProperty("schema")]
        public string Schema { get; set; }
        [JsonProperty("rows")]
        public List<List<object>> Rows { get; set; }
    }
}
