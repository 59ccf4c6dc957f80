/*
 * Formats an analytics event as a camel-case JSON envelope that holds the event type and the
 * serialized model.
 */
using BelviRen.Network;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Common.Social.Analytics
{
    internal class SpecificClientEventFormatter : IClientEventFormatter
    {
        private readonly IJsonSerializer _jsonSerializer;

        public SpecificClientEventFormatter(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        public string Format(IClientEvent clientEvent)
        {
            // The model is serialized first and stored as a string, so EventData appears in the
            // outer JSON as an escaped JSON string, not as a nested object.
            return _jsonSerializer.SerializeWithCamelCase(new ClientEventData
                                      {
                                          EventType = clientEvent.EventType, 
                                          EventData = _jsonSerializer.SerializeWithCamelCase(clientEvent.GetModel())
                                      });
        }
    }
}
