/*
 * Builds GenericEvent instances, either predefined by event name or from a personal Offer or an
 * InAppMessage. It also derives PurchaseTrackingData from an Offer. In both source-based creators
 * the errorMessage argument is optional and defaults to null, so either can be called with only a
 * name and a source.
 */
using BelviRen.Common.PersonalOffers;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Network.Api.InApp.Dto;
using BelviRen.Payments;

namespace BelviRen.Common.Social.Analytics
{
    public interface IGenericEventsFactory
    {
        GenericEvent CreatePredefined(GenericEvent.EventName eventName);

        PurchaseTrackingData GetPurchaseTrackingData(Offer personalOffer);

        GenericEvent CreateFromPersonalOffer(GenericEvent.EventName eventName, Offer personalOffer,
            string errorMessage = null);

        GenericEvent CreateFromInApp(GenericEvent.EventName eventName, InAppMessage inApp,
            string errorMessage = null);

    }

}
