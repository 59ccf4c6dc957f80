/*
 * Wraps a billing SKU detail as an IProduct, copying its id, currency code and a decimal price at
 * construction, while NativeProduct keeps the raw SKU reachable.
 */
using BelviRen.Payments;
using SkuDetail = InAppBilling.Android.SkuDetail;

namespace BelviRen.Android.Common
{
    public class AndroidProduct : IProduct
    {
        private readonly SkuDetail _product;

        public AndroidProduct(SkuDetail product)
        {
            _product = product;
            LocalCurrencyCode = product.PriceCurrencyCode;
            ProductId = _product.Sku;
            // Micros are millionths of the currency unit, e.g. 990000 becomes 0.99; the division
            // is done in float and then widened to double.
            LocalCurrencyAmount = _product.PriceAmountMicros / 1e6f;
        }

        public SkuDetail NativeProduct
        {
            get { return _product; }
        }

        public double LocalCurrencyAmount { get; private set; }

        public string LocalCurrencyCode { get; private set; }

        public string ProductId { get; private set; }
    }
}
