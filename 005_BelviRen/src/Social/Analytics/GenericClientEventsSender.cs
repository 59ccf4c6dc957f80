/*
 * Sends cached analytics events to the generic event service in one POST. Each cached string is
 * deserialized into a list of values forming one row. The table name and schema are read by
 * reflection from the TableAttribute and ColumnAttribute on GenericEventModel, so row values must
 * follow that model's column order. The request goes through the base DoRequest, wrapped in
 * FuncEx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Models;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;

namespace BelviRen.Social.Analytics
{
    public class GenericClientEventsSender : BaseApiService, IClientEventsSender
    {
        private readonly IJsonSerializer _serializer;
        private readonly Type _modelType;

        private const string HttpMethod = "POST";
        private const string ServiceName = "genericevents";

        private readonly KeyValuePair<string, string> _solrivexTokenHeader = new KeyValuePair<string, string>("X-Solrivex-Token", "YOUR_EVENTS_TOKEN");

        public GenericClientEventsSender(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestSettings) : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        {
            _serializer = serializer;
            _modelType = typeof (GenericEventModel);
        }

        public async Task UploadEvents(List<string> events, string sessionToken)
        {
            var serviceAddress = new ServiceAddress(NetworkConfig.GenericClientEventsUri, ServiceName, "event/json", HttpMethod, _solrivexTokenHeader);
            // Select is lazy, so parsing runs when CreateRequest calls ToList, and one malformed
            // cached string throws there before anything is sent.
            GenericClientEventRequest eventRequest = CreateRequest(events.Select(TryParseCachedEvent));
            await FuncEx.Do(FuncEx.Make(() => DoRequest<GenericClientEventRequest, StandardResponse<object>>(serviceAddress, eventRequest)));
        }

        private List<object> TryParseCachedEvent(string data)
        {
            return _serializer.Deserialize<List<object>>(data);
        }

        private GenericClientEventRequest CreateRequest(IEnumerable<List<object>> rows)
        {
            var request = new GenericClientEventRequest
                          {
                              Table = GetTableName(),
                              Schema = GetSchema(),
                              Rows = rows.ToList()
                          };
            return request;
        }

        private string GetTableName()
        {
            // GenericEventModel must carry a TableAttribute; without one the attribute lookup
            // returns null and this line throws.
            return _modelType.GetTypeInfo().GetCustomAttribute<TableAttribute>().Name;
        }

        private string GetSchema()
        {
            // Every runtime property needs a ColumnAttribute. Properties (id, string, order 1) and
            // (ts, long, order 0) yield "ts:long,id:string".
            var columns =
                _modelType.GetRuntimeProperties()
                          .Select(pi => pi.GetCustomAttribute<ColumnAttribute>())
                          .Select(a => new Tuple<string, string, uint>(a.Name, a.ColumnType, a.Order))
                          .OrderBy(t => t.Item3)
                          .Select(t => t.Item1 + ":" + t.Item2);
            return String.Join(",", columns);
        }
    }
}
