/*
 * Payload of PushSentEvent: push id, message id and whole seconds until display.
 */
namespace BelviRen.Social.Analytics.Models
{
	class PushSentEventModel : BaseClientEventModel
	{
		public string UniqueIdentifier;

		public int SecToDisplay;

		public string MessageId;
	}
}
