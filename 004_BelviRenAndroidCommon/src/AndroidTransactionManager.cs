/*
 * Adapts BillingServiceFacade to the ITransactionManager payments interface. Initialize connects
 * to billing and then reports each unfinished in-app purchase through TransactionRecovered.
 * StartTransaction buys one AndroidProduct and wraps the resulting purchase in an
 * AndroidPaymentTransaction, and Deinitialize disconnects. Purchases need Initialize to have
 * connected first, because the facade throws PurchaseException while it is disconnected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using InAppBilling.Android;
using BelviRen.Payments;
using BelviRen.Payments.Exceptions;

namespace BelviRen.Android.Common
{
	public class AndroidTransactionManager: ITransactionManager, IDisposable
	{
		private readonly BillingServiceFacade _billingService;
		private readonly Dictionary<string, TaskCompletionSource<IPaymentTransaction>> _transactionTaskSources;

		/// <summary>
		/// Starts with an empty handler, so recovered transactions can be raised without a null
		/// check when nobody has subscribed.
		/// </summary>
		public event Action<IPaymentTransaction> TransactionRecovered = _=>{};

		public AndroidTransactionManager (BillingServiceFacade billingService)
		{
			_billingService = billingService;
			_transactionTaskSources = new Dictionary<string, TaskCompletionSource<IPaymentTransaction>>();
		}

		public async Task<IPaymentTransaction> StartTransaction (IProduct product)
		{
			// Only an AndroidProduct carries the SkuDetail that the billing facade needs, so any
			// other IProduct is rejected.
			var androidProduct = product as AndroidProduct;

			if (androidProduct == null) 
			{
				throw new NotSupportedException ("Product should be android product");
			}

			if (_transactionTaskSources.ContainsKey (product.ProductId))
			{
				throw new PurchaseException (string.Format ("Purchase for {0} is already running!", product.ProductId));
			}

			var transaction = await _billingService.BuyProduct(androidProduct.NativeProduct);
			var androidTransaction= new AndroidPaymentTransaction(_billingService, transaction);
			return androidTransaction;
		}
			


		/// <summary>
		/// Callers cannot await this method, so it returns before billing has connected, and
		/// recovered transactions arrive later through the event.
		/// </summary>
		public async void Initialize ()
		{
			await _billingService.Connect ();
			var unfinishedTransactions = await _billingService.GetPurchases ("inapp");

			foreach (var unfinishedTransaction in unfinishedTransactions) {
				TransactionRecovered (new AndroidPaymentTransaction (_billingService, unfinishedTransaction));
			}
		}

		public void Deinitialize ()
		{
			_billingService.Disconect ();
		}


		public bool CanMakePayments {
			get {
				return _billingService.CanMakePayments;
			}
		}

		public void Dispose ()
		{
			_billingService.Dispose ();
		}
	}
}
