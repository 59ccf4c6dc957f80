/*
 * Turns a billing SkuDetail into an IProduct by copying the SKU and currency code and deriving a
 * numeric amount from the formatted price text.
 */
using InAppBilling.Android;
using BelviRen.Payments;

namespace BelviRen.Android
{
    public class AndroidProduct : IProduct
    {
        private readonly SkuDetail _product;

        public AndroidProduct( SkuDetail product )
        {
            _product = product;
            LocalCurrencyCode = product.PriceCurrencyCode;
            ProductId = _product.Sku;
            double price;
            // Drops the first character and parses the rest, so "$4.99" becomes "4.99" and then
            // 4.99. If parsing fails, the amount stays 0.
            double.TryParse( _product.Price.Substring( 1 ), out price );

            LocalCurrencyAmount = price;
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
