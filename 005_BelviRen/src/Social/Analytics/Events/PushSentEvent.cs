/*
 * Reports a sent push as a "pushSentEvent" client event carrying the push id, the message id, the
 * delay before display and the inherited timestamp as text.
 */
using BelviRen.Social.Analytics.Models;

namespace BelviRen.Social.Analytics.Events
{
    internal class PushSentEvent : ClientEvent
    {
        private readonly string _pushId;
        private readonly double _secToDisplay;
        private readonly string _messageId;

        public PushSentEvent(string pushId, double secToDisplay, string messageId)
            : base("pushSentEvent")
        {
            _pushId = pushId;
            _secToDisplay = secToDisplay;
            _messageId = messageId;
        }

        /// <summary>
        /// The delay is cast to int, which drops the fraction: 59.9 seconds is sent as 59.
        /// </summary>
        public override IClientEventModel GetModel()
        {
            return new PushSentEventModel
            {
                EventTs = EventTs.ToString(),
                SecToDisplay = (int)_secToDisplay,
                SessionState = "online",
                UniqueIdentifier = _pushId,
                MessageId = _messageId
            };
        }
    }
}
