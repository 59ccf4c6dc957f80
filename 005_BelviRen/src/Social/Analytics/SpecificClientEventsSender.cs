/*
 * Sends cached analytics events, with the session token, to the specific event service's
 * trackEvents endpoint in one POST. Each cached string becomes a ClientEventData, either from a
 * single event object or from the first event of a full SpecificClientEventRequest. Any parse
 * failure surfaces as a ParseCachedEventException that carries the raw string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelviRen.Common.Social.Exceptions;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Network.Utils;

namespace BelviRen.Social.Analytics
{
    public class SpecificClientEventsSender : BaseApiService, IClientEventsSender
    {
        private readonly IJsonSerializer _serializer;

        private const string HttpMethod = "POST";
        private const string ServiceName = "specificevents";

        public SpecificClientEventsSender(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade, IRequestSettings requestSettings)
            : base(clientFactory, serializer, exceptionHandlerFacade, requestSettings)
        {
            _serializer = serializer;
        }

        public async Task UploadEvents(List<string> events, string sessionToken)
        {
            var serviceAddress = new ServiceAddress(NetworkConfig.SpecificClientEventsUri, ServiceName, "trackEvents", HttpMethod);
            // Parsing is deferred until ToList in CreateRequest, so one bad entry aborts the whole
            // upload before the request is sent.
            SpecificClientEventRequest eventRequest = CreateRequest(events.Select(TryParseCachedEvent), sessionToken);
            await FuncEx.Do(FuncEx.Make(() => DoRequest<SpecificClientEventRequest, StandardResponse<object>>(serviceAddress, eventRequest)));
        }

        private ClientEventData TryParseCachedEvent(string data)
        {
            try
            {
                return ParseCachedEvent(data);
            }
            catch (ParseCachedEventException)
            {
                // An existing ParseCachedEventException is rethrown as is, so it is not wrapped a
                // second time.
                throw;
            }
            catch (System.Exception e)
            {
                // Any other failure, such as a deserializer error, is wrapped together with the
                // raw string.
                throw new ParseCachedEventException(data, e);
            }
        }

        private ClientEventData ParseCachedEvent(string data)
        {
            ClientEventData result = _serializer.Deserialize<ClientEventData>(data);
            // A request-shaped string deserializes here with EventData null. For example,
            // {"events":[{"eventType":"a","eventData":"b"}]} fails this check, and the second pass
            // returns its first event, dropping any later ones.
            if (result != null && result.EventData != null)
            {
                return result;
            }

            List<ClientEventData> eventData = _serializer.Deserialize<SpecificClientEventRequest>(data).Events;
            if (eventData != null)
                result = eventData.FirstOrDefault();

            if (result != null)
            {
                return result;
            }

            // Reached when the string matches neither the single-event shape nor a request with at
            // least one event.
            throw new ParseCachedEventException(data);
        }

        private SpecificClientEventRequest CreateRequest(IEnumerable<ClientEventData> eventDataRequests, string session)
        {
            // The session token goes into the BaseRequest Session field.
            var request = new SpecificClientEventRequest
                          {
                              Session = session,
                              Events = eventDataRequests.ToList()
                          };
            return request;
        }
    }
}
