using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Network.Api.Payment.Dto
{
    /// <summary>
    /// Opens a server transaction for a payment option before the store is asked; Source is the
    /// description of the PaymentSource.
    /// </summary>
    public class StartPurchaseRequest : BaseRequest
    {
        [JsonProperty("paymentOptionId")]
        public long? PaymentOptionId;

        [JsonProperty("source")]
        public string Source;

        [JsonProperty("featureId")]
        public long? FeatureId;
    }

    /// <summary>
    /// A server transaction. Status is the description of a PaymentStatus ("in_progress",
    /// "completed", ...).
    /// </summary>
    public class PurchaseTransaction
    {
        [JsonProperty("transactionId")]
        public long? TransactionId;

        [JsonProperty("status")]
        public string Status;

        [JsonProperty("productId")]
        public string ProductId;

        [JsonProperty("cost")]
        public double? Cost;

        [JsonProperty("purchaseItemValue")]
        public double? PurchaseItemValue;
    }

    /// <summary>
    /// Asks the server to verify the store's purchase (its validation info and signature) and to
    /// close the transaction; TransactionId is null for a purchase recovered from the store.
    /// </summary>
    public class FinishPurchaseRequest : BaseRequest
    {
        [JsonProperty("transactionId")]
        public long? TransactionId;

        [JsonProperty("localCurrencyCode")]
        public string LocalCurrencyCode;

        [JsonProperty("localCurrencyAmount")]
        public double? LocalCurrencyAmount;

        [JsonProperty("signature")]
        public string Signature;

        [JsonProperty("purchaseValidationInfo")]
        public string PurchaseValidationInfo;
    }

    public class FinishedPurchase
    {
        [JsonProperty("purchaseTransaction")]
        public PurchaseTransaction PurchaseTransaction;

        [JsonProperty("user")]
        public User User;
    }

    public class CancelPurchaseRequest : BaseRequest
    {
        [JsonProperty("purchaseTransactionId")]
        public long? PurchaseTransactionId;
    }
}
