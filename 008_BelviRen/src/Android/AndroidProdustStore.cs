/*
 * Looks up a product by id by awaiting the billing facade's SKU query and wrapping the result in
 * AndroidProduct. Nothing is cached, so each call queries again.
 */
using System.Threading.Tasks;
using InAppBilling.Android;
using BelviRen.Payments;

namespace BelviRen.Android
{
    public class AndroidProdustStore : IProductStore
    {
        private readonly BillingServiceFacade _billingService;

        public AndroidProdustStore( BillingServiceFacade billingService )
        {
            _billingService = billingService;
        }

        public async Task<IProduct> GetProductAsync( string productId )
        {
            SkuDetail skuDetail = await _billingService.GetProduct( productId );
            return new AndroidProduct( skuDetail );
        }
    }
}
