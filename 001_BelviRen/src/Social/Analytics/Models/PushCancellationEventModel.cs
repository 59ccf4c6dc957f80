/*
 * Payload of PushCancellationEvent: the push's unique identifier and its message id.
 */
namespace BelviRen.Social.Analytics.Models
{
	class PushCancellationEventModel : BaseClientEventModel
	{
		public string UniqueIdentifier;

		public string MessageId;
	}
}
