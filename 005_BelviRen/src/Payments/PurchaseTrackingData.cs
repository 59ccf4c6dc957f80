/*
 * Holds the analytics context of one purchase, and its two computed properties choose
 * personal-offer or payment-page values according to Source.
 */
using BelviRen.Common.Social.Analytics.Events;

using EventInitiator = BelviRen.Common.Social.Analytics.Events.GenericEvent.EventInitiator;

namespace BelviRen.Payments {
    using System;

    public class PurchaseTrackingData {

        public EventInitiator Initiator;

        public EventInitiator AdditionalInitiator;

        public int PersonalOfferId;

        public PaymentSource Source;

        public long PaymentPageId;

        public string PictureUrl;

        public TimeSpan PersonalOfferTimerState;

        /// <summary>
        /// For example, Source PersonalOffer with PersonalOfferId 7 gives 7, and any other Source
        /// gives PaymentPageId.
        /// </summary>
        public long FeatureId {
            get { return Source == PaymentSource.PersonalOffer ? PersonalOfferId : PaymentPageId; }
        }

        /// <summary>
        /// Outside personal offers this is always None.
        /// </summary>
        public EventInitiator EventAdditionalInitiator {
            get { return Source == PaymentSource.PersonalOffer ? AdditionalInitiator : EventInitiator.None; }
        }

    }
}
