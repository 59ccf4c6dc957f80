/*
 * Adapts a billing facade to the payment transaction interface, accepting only Android products. A
 * purchase awaits the facade's buy flow and wraps the returned purchase, together with the facade,
 * as a payment transaction. Initialize connects, then raises TransactionRecovered once for each
 * already-owned "inapp" purchase. Deinitialize disconnects and Dispose disposes the facade.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using InAppBilling.Android;
using BelviRen.Payments;
using BelviRen.Payments.Exceptions;

namespace BelviRen.Android
{
    public class AndroidTransactionManager : ITransactionManager
    {
        private readonly BillingServiceFacade _billingService;
        private readonly Dictionary<string, TaskCompletionSource<IPaymentTransaction>> _transactionTaskSources;

        #region Stub

        /// <summary>
        /// Starts as an empty delegate so Initialize can invoke it without a null check even when
        /// no handler is attached.
        /// </summary>
        private Action<IPaymentTransaction> _transactionRecovered = param0 => { };

        #endregion

        public AndroidTransactionManager(BillingServiceFacade billingService)
        {
            _billingService = billingService;
            _transactionTaskSources = new Dictionary<string, TaskCompletionSource<IPaymentTransaction>>();
        }

        public event Action<IPaymentTransaction> TransactionRecovered
        {
            add { _transactionRecovered += value; }
            remove { _transactionRecovered -= value; }
        }

        public async Task<IPaymentTransaction> StartTransaction(IProduct product)
        {
            var androidProduct = product as AndroidProduct;

            if (androidProduct == null)
            {
                throw new NotSupportedException("Product should be android product");
            }

            // A product id already present in the dictionary makes the call fail with
            // PurchaseException before any billing request is sent.
            if (_transactionTaskSources.ContainsKey(product.ProductId))
            {
                throw new PurchaseException($"Purchase for {product.ProductId} is already running!");
            }

            // Exceptions from the facade, such as an unsupported store, a user cancel or a failed
            // request, reach the caller unchanged.
            Purchase nativeTransaction = await _billingService.BuyProduct(androidProduct.NativeProduct);
            var transaction = new AndroidPaymentTransaction(_billingService, nativeTransaction);

            return transaction;
        }

        public async void Initialize()
        {
            await _billingService.Connect();

            // Only "inapp" items are queried, and a failed query comes back as an empty list, so
            // no handler is invoked.
            IList<Purchase> consumables = await _billingService.GetPurchases("inapp");

            foreach (Purchase purchase in consumables)
            {
                _transactionRecovered(new AndroidPaymentTransaction(_billingService, purchase));
            }
        }

        public void Deinitialize()
        {
            _billingService.Disconect();
        }

        public bool CanMakePayments => _billingService.CanMakePayments;

        public void Dispose()
        {
            _billingService.Dispose();
        }
    }
}
