/*
 * Payment page service. GetPaymentPages wraps its response in Maybe, while the personal offer
 * calls return the response directly.
 */
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common {
	public interface IPaymentPageService {
		Task<Maybe<PaymentPageResponse>> GetPaymentPages();
		Task<PersonalOfferResponse> ListPersonalOffers();
		Task<PersonalOfferResponse> TrackPersonalOfferSafe(PersonalOffer po);
	}
}
