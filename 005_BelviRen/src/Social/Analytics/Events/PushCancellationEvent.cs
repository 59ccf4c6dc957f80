/*
 * Reports a cancelled push as a "pushCancellationEvent" client event. Its model carries the
 * inherited timestamp as text, a fixed "online" session state, and the push and message ids passed
 * to the constructor.
 */
using BelviRen.Social.Analytics.Models;

namespace BelviRen.Social.Analytics.Events
{
    internal class PushCancellationEvent : ClientEvent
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
