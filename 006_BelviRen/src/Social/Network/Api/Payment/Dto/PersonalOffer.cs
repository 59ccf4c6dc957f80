using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Payment.Dto
{
    public class PersonalOfferRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
    }

    /// <summary>
    /// Reports that the offer Id was triggered by TriggerType.
    /// </summary>
    public class PersonalOfferTrackRequest : BaseRequest
    {
        [JsonProperty("id")]
        public int? Id;

        [JsonProperty("triggerType")]
        public string TriggerType;

        [JsonProperty("timeZoneId")]
        public string TimeZoneId;
    }

    /// <summary>
    /// The offers of the user; ValidatedOffer is the one the server accepted for a trigger.
    /// </summary>
    public class PersonalOfferResponse
    {
        [JsonProperty("personalOffers")]
        public List<PersonalOffer> PersonalOffers;

        [JsonProperty("validatedOffer")]
        public PersonalOffer ValidatedOffer;
    }

    /// <summary>
    /// A payment option offered on a trigger for DurationInSeconds, then not again on that trigger
    /// for CooldownInSeconds.
    /// </summary>
    public class PersonalOffer
    {
        [JsonProperty("id")]
        public int? Id;

        [JsonProperty("triggerType")]
        public string TriggerType;

        [JsonProperty("paymentOption")]
        public PaymentOption PaymentOption;

        [JsonProperty("durationInSeconds")]
        public int DurationInSeconds;

        [JsonProperty("cooldownInSeconds")]
        public int CooldownInSeconds;

        [JsonProperty("delayInSeconds")]
        public int? DelayInSeconds;

        [JsonProperty("imageList")]
        public List<PersonalOfferImage> ImageList;
    }

    public class PersonalOfferImage
    {
        [JsonProperty("backgroundImage")]
        public string BackgroundImage;
    }
}
