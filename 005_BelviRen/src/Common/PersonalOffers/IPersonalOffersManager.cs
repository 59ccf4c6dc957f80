/*
 * Manages personal offers. Init and Refresh each take a PersonalOfferResponse, triggers are logged
 * asynchronously, and one ActiveOffer is exposed. Four events report offers that are received,
 * finished, restored and expired. Suspended sits beside SuspendOfferCreation and
 * ResumeOfferCreation, and offers can also be activated by id or by trigger subtype.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common.PersonalOffers
{
    public interface IPersonalOffersManager
    {
        void Init(PersonalOfferResponse response);
        void Refresh(PersonalOfferResponse personalOfferResponse);
        Offer ActiveOffer { get; }
        bool Suspended { get; }
        /// <summary>
        /// ignoreSuspendedState is optional and defaults to false. The call yields a bool once it
        /// completes.
        /// </summary>
        Task<bool> LogTrigger(TriggerType trigger, bool ignoreSuspendedState = false);
        Task<bool> CheckOffersForActivation();
        void SuspendOfferCreation();
        void ResumeOfferCreation();
        void AcceptOffer(Offer offer);
        event Action<Offer> OfferReceived;
        event Action<Offer> OfferFinished;
        event Action<Offer> OfferRestored;
        event Action<Offer> OfferExpired;
        void TriggerOfferExpired(Offer offer);
        Task NotifyActiveOffer();
        Task ActivateOfferById(string id);
        Task ActivateOfferByTrigger(string subType);
    }
}
