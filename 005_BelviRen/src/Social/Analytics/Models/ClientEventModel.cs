/*
 * Base for client events. Every subclass inherits the event timestamp at column 0, typed as a
 * timestamp, and the session state at column 1.
 */
using BelviRen.Common.Social.Analytics;

namespace BelviRen.Social.Analytics.Models
{
    internal class ClientEventModel : IClientEventModel
    {
        public ClientEventModel()
        {
        }

        [Column("event_ts", 0, BigQueryType.Timestamp)]
        public string EventTs { get; set; }

        [Column("session_state", 1)]
        public string SessionState { get; set; }
    }
}
