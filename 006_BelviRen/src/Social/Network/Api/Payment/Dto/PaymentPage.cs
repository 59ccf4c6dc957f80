using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Payment.Dto
{
    /// <summary>
    /// Request body of listPaymentPages; only the session is sent.
    /// </summary>
    public class PaymentPageRequest : BaseRequest
    {
    }

    public class PaymentPageResponse
    {
        [JsonProperty("paymentPages")]
        public List<PaymentPage> PaymentPages;
    }

    /// <summary>
    /// A shop page of one Type ("gems" or "lives") with the options sold on it.
    /// </summary>
    public class PaymentPage
    {
        [JsonProperty("id")]
        public long? Id;

        [JsonProperty("type")]
        public string Type;

        [JsonProperty("paymentOptions")]
        public List<PaymentOption> PaymentOptions;

        [JsonProperty("imageList")]
        public List<PaymentPageImage> ImageList;
    }

    /// <summary>
    /// A background image for one screen resolution, or "default".
    /// </summary>
    public class PaymentPageImage
    {
        [JsonProperty("resolution")]
        public string Resolution;

        [JsonProperty("backgroundImage")]
        public string BackgroundImage;
    }

    /// <summary>
    /// One package for sale: EndValue items of Type for Price, bought in the store as
    /// ProviderProductId.
    /// </summary>
    public class PaymentOption
    {
        [JsonProperty("id")]
        public long? Id;

        [JsonProperty("type")]
        public string Type;

        [JsonProperty("endValue")]
        public double? EndValue;

        [JsonProperty("price")]
        public double? Price;

        [JsonProperty("discountInPercent")]
        public double? DiscountInPercent;

        [JsonProperty("default")]
        public bool? Default;

        [JsonProperty("providerProductId")]
        public string ProviderProductId;
    }
}
