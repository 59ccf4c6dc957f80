/*
 * Describes one generic client event as a row of the client_events table. It adds page, element,
 * event, feature, user, session, device and network columns to the timestamp and session state it
 * inherits from ClientEventModel.
 */
namespace BelviRen.Common.Social.Analytics.Models
{
    [Table("client_events")]
    class GenericEventModel : BelviRen.Social.Analytics.Models.ClientEventModel
    {
        public GenericEventModel()
        {
        }

        /// <summary>
        /// Column indexes carry on from the base class, which uses 0 and 1, so this class runs from
        /// 2 to 20 without gaps.
        /// </summary>
        [Column("page", 2)]
        public string Page { get; set; }

        [Column("element", 3)]
        public string Element { get; set; }

        [Column("event_type", 4)]
        public string EventType { get; set; }

        [Column("event_trigger", 5)]
        public string EventTrigger { get; set; }

        [Column("event_name", 6)]
        public string EventName { get; set; }

        [Column("event_value", 7)]
        public string EventValue { get; set; }

        [Column("additional_params", 8)]
        public string AdditionalParams { get; set; }

        [Column("feature_id", 9)]
        public string FeatureId { get; set; }

        [Column("event_initiator", 10)]
        public string EventInitiator { get; set; }

        [Column("subfeature", 11)]
        public string Subfeature { get; set; }

        [Column("transaction_id", 12)]
        public string TransactionId { get; set; }

        [Column("user_id", 13)]
        public string UserId { get; set; }

        [Column("session_id", 14)]
        public string SessionId { get; set; }

        [Column("device_type", 15)]
        public string DeviceType { get; set; }

        [Column("device_os", 16)]
        public string DeviceOs { get; set; }

        [Column("app_version", 17)]
        public string AppVersion { get; set; }

        /// <summary>
        /// The property name differs from its column, so Network maps to network_id.
        /// </summary>
        [Column("network_id", 18)]
        public string Network { get; set; }

        [Column("social_id", 19)]
        public string SocialId { get; set; }

        /// <summary>
        /// AdditionalEventInitiator maps to event_initiator_id and is a separate column from
        /// EventInitiator, which is column 10.
        /// </summary>
        [Column("event_initiator_id", 20)]
        public string AdditionalEventInitiator { get; set; }
    }
}
