/*
 * One cached or uploaded event: its type name plus its model, already serialized to a JSON string.
 */
namespace BelviRen.Social.Analytics {
	using Newtonsoft.Json;

	public class ClientEventDataRequest
	{
		[JsonProperty("eventType")]
		public string EventType;

		[JsonProperty("eventData")]
		public string EventData;
	}
}
