/*
 * Reads and writes JSON with Newtonsoft.Json. Writing drops null members, and reading does not
 * assign nulls found in the input. SerializeContent wraps the output of Serialize as UTF-8 content
 * with the application/json media type, ready to send over HTTP.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BelviRen.Network
{
    /// <summary>
    /// JSON through Newtonsoft.Json. Null fields are left out of what is written.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// Uses the same null rule as Settings and also writes member names in camelCase. Only
        /// SerializeWithCamelCase uses it.
        /// </summary>
        private static readonly JsonSerializerSettings CamelCaseSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public T Deserialize<T>(string strData)
        {
            return JsonConvert.DeserializeObject<T>(strData, Settings);
        }

        public T Deserialize<T>(Stream stream)
        {
            // Disposing the JsonTextReader also closes the StreamReader, and with it the caller's
            // stream, so the stream cannot be read again after this call.
            using (var reader = new JsonTextReader(new StreamReader(stream)))
            {
                return Newtonsoft.Json.JsonSerializer.Create(Settings).Deserialize<T>(reader);
            }
        }

        public HttpContent SerializeContent(object dto)
        {
            return new StringContent(Serialize(dto), Encoding.UTF8, "application/json");
        }

        public string Serialize(object dto)
        {
            return JsonConvert.SerializeObject(dto, Settings);
        }

        public string SerializeWithCamelCase(object dto)
        {
            return JsonConvert.SerializeObject(dto, CamelCaseSettings);
        }
    }
}
