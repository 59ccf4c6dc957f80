/*
 * A purchase event whose constructor fills the values with revenue, content type, content id,
 * currency and quantity under fixed key names.
 */
namespace BelviRen.Social.Services.AppsFlyerService.Events
{
    class PurchaseEvent : AppsFlyerEvent
    {
        public PurchaseEvent(float price, string type, string contentId, string currency, int quantity)
            : base("purchase")
        {
            // The five keys are distinct, so none of these Dictionary.Add calls can hit a
            // duplicate key.
            _values.Add("af_revenue", price);
            _values.Add("af_content_type", type);
            _values.Add("af_content_id", contentId);
            _values.Add("af_currency", currency);
            _values.Add("af_quantity", quantity);
        }
    }
}
