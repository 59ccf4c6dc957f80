/*
 * One compensation gift from CompensationListResponse. It has every field of Gift plus Message and
 * ImageLocation, fourteen in all, and its value-type fields are nullable, so absent keys
 * deserialize to null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Gift.Dto
{
    public class CompensationGift
    {
        /// <summary>
        /// The ids are nullable longs, so the list can hold null entries if the JSON does.
        /// </summary>
        [JsonProperty("collectedBy")]
        public List<long?> CollectedBy;
        [JsonProperty("sender")]
        public string Sender;
        [JsonProperty("customParams")]
        public List<CustomGiftParam> CustomParams;
        [JsonProperty("receiver")]
        public string Receiver;
        [JsonProperty("senderName")]
        public string SenderName;
        [JsonProperty("message")]
        public string Message;
        [JsonProperty("imageLocation")]
        public string ImageLocation;
        [JsonProperty("value")]
        public double? Value;
        /// <summary>
        /// Dates stay as strings and nothing here parses them, so format handling is left to
        /// whoever reads this object.
        /// </summary>
        [JsonProperty("expireDateTimeUTC")]
        public string ExpireDateTimeUTC;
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
