/*
 * One gift entry from GiftListResponse, mapped field by field from JSON keys. The value-type
 * fields are nullable, so a missing key yields null rather than zero or false.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class Gift
    {
        [JsonProperty("collectedBy")]
        public List<long?> CollectedBy;
        [JsonProperty("sender")]
        public string Sender;
        [JsonProperty("customParams")]
        public List<CustomGiftParam> CustomParams;
        [JsonProperty("senderName")]
        public string SenderName;
        [JsonProperty("receiver")]
        public string Receiver;
        [JsonProperty("value")]
        public double? Value;
        [JsonProperty("expireDateTimeUTC")]
        public string ExpireDateTimeUTC;
        /// <summary>
        /// CollectsRemain and Expired are kept as sent, and nothing here recomputes them from
        /// ExpireDateTimeUTC or CollectedBy.
        /// </summary>
        [JsonProperty("collectsRemain")]
        public int? CollectsRemain;
        [JsonProperty("giftType")]
        public string GiftType;
        [JsonProperty("expired")]
        public bool? Expired;
        [JsonProperty("id")]
        public long? Id;
        [JsonProperty("sentDateTimeInUserTimeZone")]
        public string SentDateTimeInUserTimeZone;
    }
}
