/*
 * Fixes the generic popup resource loader to three message types: in-app messages, payment pages
 * and personal offers.
 */
using BelviRen.Network.Api.InApp.Dto;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common.Downloading.Loaders
{
    public interface IInAppResourceLoader : IPopupResourceLoader<InAppMessage>
    {
    }

    public interface IPaymentPageResourceLoader : IPopupResourceLoader<PaymentPage>
    {
    }

    public interface IPersonalOfferResourceLoader : IPopupResourceLoader<PersonalOffer>
    {
    }
}
