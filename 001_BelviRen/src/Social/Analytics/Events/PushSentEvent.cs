/*
 * Records a "pushSentEvent" with the push id, the message id and the delay in seconds until the
 * push is shown.
 */
namespace BelviRen.Social.Analytics.Events {
	using BelviRen.Social.Analytics.Models;

	class PushSentEvent : BaseClientEvent
	{
		private readonly string _pushId;
		private readonly double _secToDisplay;
		private readonly string _messageId;

		public PushSentEvent(string pushId, double secToDisplay, string messageId) : base("pushSentEvent")
		{
			_pushId = pushId;
			_secToDisplay = secToDisplay;
			_messageId = messageId;
		}

		public override IClientEventModel GetModel()
		{
			return new PushSentEventModel
				   {
					   EventTs = EventTs.ToString(),
					   SecToDisplay = (int) _secToDisplay,
					   SessionState = "online",
					   UniqueIdentifier = _pushId,
					   MessageId = _messageId
				   };
		}
	}
}
