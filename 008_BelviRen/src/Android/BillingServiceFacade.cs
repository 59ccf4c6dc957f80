/*
 * Wraps an in-app billing service behind task-based calls and turns failed responses into
 * exceptions. Product lookups and purchases check that the service is connected and supports
 * purchases, and throw otherwise, so Connect must complete before them. GetPurchases and
 * ConsumePurchase send their requests without that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using InAppBilling.Android;
using BelviRen.Payments.Exceptions;
using Android.App;

namespace BelviRen.Android
{
    public class BillingServiceFacade : IDisposable
    {
        private readonly IBillingService _billingService;
        private readonly IPaymentActivity _paymentActivity;

        public BillingServiceFacade(IPaymentActivity paymentActivity, IBillingService billingService)
        {
            _billingService = billingService;
            _paymentActivity = paymentActivity;

            // Activity results reaching the payment activity are passed on to the billing service,
            // with the result code cast to its integer value.
            _paymentActivity.HandleActivityResult += HandleActivityResult;
        }

        private void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            _billingService.HandleActivityResult(requestCode, (int)resultCode, data);
        }

        public Task Connect()
        {
            return _billingService.Connect();
        }

        public void Disconect()
        {
            _billingService.Disconect();
        }

        public async Task<SkuDetail> GetProduct(string productId)
        {
            if (!SupportPurchase)
            {
                throw new ProductRequestException("Can not connect to product store");
            }

            var request = new GetSkuDetails("inapp", new[] { productId });

            GetSkuDetailsResponse response = await _billingService.SendRequest(request);

            if (!response.Success)
            {
                throw new ProductRequestException(response.Message);
            }

            // An empty result becomes an exception instead of a null return, so FirstOrDefault
            // below always has an element to return.
            if (response.Details.Count == 0)
            {
                throw new ProductRequestException($"Product {productId} does not exist");
            }

            return response.Details.FirstOrDefault();
        }

        public async Task<IList<Purchase>> GetPurchases(string itemType)
        {
            var getPurchases = new GetPurchases(itemType);
            GetPurchasesResponse response = await _billingService.SendRequest(getPurchases);

            if (response.Success)
            {
                return response.PurchasedItems;
            }

            // A failed request is not reported, and callers get the same empty list as when
            // nothing is owned.
            return new List<Purchase>();
        }

        public async Task<Purchase> BuyProduct(SkuDetail product)
        {
            if (!SupportPurchase)
            {
                throw new PurchaseException();
            }

            var getBuyIntentRequest = new GetBuyIntent(product.Sku, "inapp", "");
            GetBuyIntentResponse response = await _billingService.SendRequest(getBuyIntentRequest);

            // Code -1005 is checked first so that it surfaces as UserCanceledException instead of
            // the general PurchaseException.
            if (!response.Success && response.ResponseCode == -1005)
            {
                throw new UserCanceledException(response.Message);
            }

            if (!response.Success)
            {
                throw new PurchaseException(response.Message);
            }

            return response.Purchase;
        }

        public async Task ConsumePurchase(Purchase purchase)
        {
            var consume = new ConsumePurchase(purchase);
            // The consume response is not inspected, so a failed consume still completes without
            // an error.
            await _billingService.SendRequest(consume);
        }

        public bool CanMakePayments => true;

        /// <summary>
        /// Purchases are allowed only while the service reports both a connection and purchase
        /// support.
        /// </summary>
        private bool SupportPurchase => _billingService.Connected && _billingService.PurchasesSupported;

        public void Dispose()
        {
            ((IDisposable)_billingService).Dispose();
        }
    }
}
