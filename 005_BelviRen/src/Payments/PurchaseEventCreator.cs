/*
 * Builds analytics events for purchase outcomes. The constructor copies the tracking data, product
 * and transaction into fields. CreatePurchaseEvent picks an event name from the payment source and
 * chains the initiator, value, purchase item, feature id, extra params, transaction id and
 * additional initiator onto a predefined event. The extra params hold either product details or
 * the error message.
 */
using System;
using System.Text;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Common.Social.Analytics;

namespace BelviRen.Payments
{
    class PurchaseEventCreator
    {
        private readonly PaymentSource _source;
        private readonly IProduct _product;

        private readonly IGenericEventsFactory _eventsFactory;

        private readonly string _featureId;
        private readonly PurchaseTransaction _transaction;
        private readonly GenericEvent.EventInitiator _initiator;
        private readonly GenericEvent.EventInitiator _additionalInitiator;

        /// <summary>
        /// Time left on the personal offer timer when tracking was taken. It is written into the
        /// details only for personal offer sources.
        /// </summary>
        private TimeSpan _timerState;
        private readonly String _url;

        public PurchaseEventCreator(PurchaseTrackingData trackingData, IProduct product, PurchaseTransaction transaction, IGenericEventsFactory eventsFactory)
        {
            _source = trackingData.Source;
            _product = product;
            _eventsFactory = eventsFactory;
            _transaction = transaction;
            _initiator = trackingData.Initiator;
            _featureId = trackingData.FeatureId.ToString();
            _additionalInitiator = trackingData.EventAdditionalInitiator;
            _url = trackingData.PictureUrl;
            _timerState = trackingData.PersonalOfferTimerState;
        }

        private GenericEvent.EventName EventName
        {
            get
            {
                // Every source other than a personal offer or the lives payment page reports as a
                // plain payment page purchase.
                switch (_source)
                {
                    case PaymentSource.PersonalOffer:
                        return GenericEvent.EventName.PersonalOfferPurchase;
                    case PaymentSource.LivesPaymentPage:
                        return GenericEvent.EventName.LivesPaymentPagePurchase;
                    default:
                        return GenericEvent.EventName.PaymentPagePurchase;
                }
            }
        }

        public GenericEvent CreatePurchaseEvent(GenericEvent.EventValue value, string errorMessage = null)
        {
            return _eventsFactory.CreatePredefined(EventName)
                .AddEventInitiator(_initiator)
                .AddEventValue(value)
                .AddSubfeature(_transaction.PurchaseItemValue.ToString())
                .AddFeatureId(_featureId)
                    .AddAdditionalParams(GetAdditionalParams(value, errorMessage))
                    .AddTransactionId(_transaction.TransactionId.ToString())
                    .AddAdditionalEventInitiator(_additionalInitiator);
        }

        private string GetAdditionalParams(GenericEvent.EventValue value, string errorMessage)
        {
            // Only the Failed value carries errorMessage, which may be null. Every other value
            // gets product details and ignores errorMessage.
            return value != GenericEvent.EventValue.Failed ? GetProductDetails() : errorMessage;
        }

        private string GetProductDetails()
        {
            var stringBuilder = new StringBuilder();
            // Entries are joined with ", " and the last one has no trailing separator.
            // String.Format formats numbers with the current culture.
            stringBuilder.Append(String.Format("Cost {0}, ", _transaction.Cost));

            // Personal offers add the picture url and timer. A 90-second timer gives "Timer state:
            // 90 seconds left, ", and since TotalSeconds is fractional, 90.5 seconds also shows
            // its fraction.
            if (_source == PaymentSource.PersonalOffer)
            {
                stringBuilder.Append(String.Format("Picture url: {0}, ", _url));
                stringBuilder.Append(String.Format("Timer state: {0} seconds left, ", _timerState.TotalSeconds));
            }

            stringBuilder.Append(String.Format("Product: {0}, ", _transaction.ProductId));
            stringBuilder.Append(String.Format("Local currency code: {0}, ", _product.LocalCurrencyCode));
            // An example result without an offer is "Cost 4.99, Product: p1, Local currency code:
            // USD, Amount: 4.99".
            stringBuilder.Append(String.Format("Amount: {0}", _product.LocalCurrencyAmount));

            return stringBuilder.ToString();
        }
    }
}
