/*
 * Wraps an IBillingService for in-app billing and turns its request results into returned values
 * or payments exceptions. The constructor subscribes to the payment activity's results and
 * forwards each one to the billing service. Product and buy requests need a live connection that
 * supports purchases, so Connect must have completed first. Purchase queries instead return an
 * empty list when the request fails.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using InAppBilling.Android;
using System.Threading.Tasks;
using System.Collections.Generic;
using BelviRen.Payments.Exceptions;
using BelviRen.Common.Portable.Social.Analytics;

namespace BelviRen.Android.Common
{
	public class BillingServiceFacade : IDisposable
	{
		private readonly IBillingService _billingService;
		private readonly ISilentCrashTracker _silentCrashTracker;
		private readonly IPaymentActivity _paymentActivity;

		public BillingServiceFacade(IPaymentActivity paymentActivity, IBillingService billingService, ISilentCrashTracker silentCrashTracker)
		{
			_billingService = billingService;
			_silentCrashTracker = silentCrashTracker;
			_paymentActivity = paymentActivity;
			_paymentActivity.HandleActivityResult += HandleActivityResult;
		}

		private void HandleActivityResult (int requestCode, Result resultCode, Intent data)
		{
			// Result is cast to its integer code because the billing service takes a raw int.
			_billingService.HandleActivityResult(requestCode, (int)resultCode, data);
		}

		public Task Connect ()
		{
			return _billingService.Connect ();
		}

		public void Disconect ()
		{
			_billingService.Disconect ();
		}

		public async Task<SkuDetail> GetProduct(string productId)
		{
			if (!SupportPurchase) 
			{
				throw new ProductRequestException ("Can not connect to product store");
			}

			var request = new GetSkuDetails ("inapp", new []{productId});
			var requestResult = await _billingService.SendRequest (request);

			if (!requestResult.Success)
			{
				throw new ProductRequestException (requestResult.Message);
			}

			// A successful request for an unknown SKU comes back with no details, so that case
			// becomes an exception rather than a null result.
			if (requestResult.Details.Count == 0)
			{
				throw new ProductRequestException(string.Format("Product {0} does not exist", productId));
			}

			var product = requestResult.Details.FirstOrDefault ();

			return product;
		}

		public async Task<IList<Purchase>> GetPurchases (string itemType)
		{
			var request = new GetPurchases (itemType);
			var requestResult = await _billingService.SendRequest(request);

			if (requestResult.Success) 
			{
				return requestResult.PurchasedItems;
			}
			else
			{
				return new List<Purchase> ();
			}
		}

		public async Task<Purchase> BuyProduct(SkuDetail product)
		{
			if (!SupportPurchase) 
			{
				throw new PurchaseException ();
			}

			var request = new GetBuyIntent(product.Sku, "inapp",string.Empty);
			var requestResult = await _billingService.SendRequest(request);

			// Response code -1005 is thrown as a user cancel without crash tracking; any other
			// failure is tracked silently and then thrown as PurchaseException.
			if (!requestResult.Success && requestResult.ResponseCode == -1005)
			{
				throw new UserCanceledException(requestResult.Message);
			}

			if (!requestResult.Success) 
			{
				var exception = new PurchaseException (requestResult.Message);
				_silentCrashTracker.TrackException (exception);
				throw exception;
			}

			return requestResult.Purchase;
		}

		public async Task ConsumePurchase(Purchase purchase)
		{
			var request = new ConsumePurchase (purchase);
			var result = await _billingService.SendRequest(request);
		}

		/// <summary>
		/// This is always true; whether billing is actually usable is checked on each request
		/// through SupportPurchase.
		/// </summary>
		public bool CanMakePayments {
			get {
				return true;
			}
		}

		private bool SupportPurchase 
		{
			get {
				return _billingService.Connected && _billingService.PurchasesSupported;
			}
		}

		public void Dispose ()
		{
			_billingService.Dispose ();
		}
	}
}
