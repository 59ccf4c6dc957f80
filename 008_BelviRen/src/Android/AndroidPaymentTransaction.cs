/*
 * Presents a completed in-app billing Purchase as an IPaymentTransaction. The constructor copies
 * the fields that server validation needs, and Finish consumes the purchase through the billing
 * facade.
 */
using InAppBilling.Android;
using BelviRen.Payments;
using System;
using System.Text;
using BelviRen.Android.Common;

namespace BelviRen.Android
{
    public class AndroidPaymentTransaction : IPaymentTransaction
    {
        private readonly BillingServiceFacade _serviceConnection;
        private readonly Purchase _purchase;

        public AndroidPaymentTransaction( BillingServiceFacade serviceConnection, Purchase purchase )
        {
            _serviceConnection = serviceConnection;
            _purchase = purchase;
            // The purchase's developer payload serves as the transaction id.
            TransactionId = _purchase.DeveloperPayload;
            // The raw purchase JSON is sent Base64-encoded from its UTF-8 bytes. For example, "{}"
            // becomes "e30=".
            ValidationInfo = ToBase64( _purchase.OriginalJson );
            Signature = _purchase.Signature;
        }

        public string TransactionId { get; private set; }

        public string ValidationInfo { get; private set; }

        public string Signature { get; private set; }

        public void Finish()
        {
            // Consuming the purchase lets the same product be bought again.
            _serviceConnection.ConsumePurchase( _purchase );
        }

        private static string ToBase64( string plainText )
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes( plainText );
            return Convert.ToBase64String( plainTextBytes );
        }
    }
}
