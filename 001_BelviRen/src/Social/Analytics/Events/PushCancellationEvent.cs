/*
 * Records a "pushCancellationEvent" whose push and message ids are reported as UniqueIdentifier
 * and MessageId, next to the base timestamp and session state.
 */
namespace BelviRen.Social.Analytics.Events {
	using BelviRen.Social.Analytics.Models;

	class PushCancellationEvent : BaseClientEvent
	{
		private readonly string _pushId;
		private readonly string _messageId;

		public PushCancellationEvent(string pushId, string messageId)
			: base("pushCancellationEvent")
		{
			_pushId = pushId;
			_messageId = messageId;
		}

		public override IClientEventModel GetModel()
		{
			return new PushCancellationEventModel
				   {
					   EventTs = EventTs.ToString(),
					   SessionState = "online",
					   UniqueIdentifier = _pushId,
					   MessageId = _messageId
				   };
		}
	}
}
