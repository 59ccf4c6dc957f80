/*
 * Fetches a product's SKU detail from the billing facade and wraps it in an AndroidProduct;
 * nothing is cached, so each call queries the facade again.
 */
using System.Threading.Tasks;
using InAppBilling.Android;
using BelviRen.Payments;

namespace BelviRen.Android.Common
{
    public class AndroidProdustStore : IProductStore
    {
        private readonly BillingServiceFacade _billingService;

        public AndroidProdustStore(BillingServiceFacade billingService)
        {
            _billingService = billingService;
        }

        public async Task<IProduct> GetProductAsync(string productId)
        {
            var skuDetail = await _billingService.GetProduct(productId);
            return new AndroidProduct(skuDetail);
        }
    }
}
