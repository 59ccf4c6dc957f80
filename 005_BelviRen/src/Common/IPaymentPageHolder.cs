/*
 * Holds two optional payment pages, one for gems and one for lives. Each has a settable page, a
 * presence flag and an id getter.
 */
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common
{
	public interface IPaymentPageHolder
	{
		PaymentPage GemsPaymentPage { get; set; }
		bool HasGemsPaymentPage { get; }
		long GetGemsPaymentPageId();

		PaymentPage LivesPaymentPage { get; set; }
		bool HasLivesPaymentPage { get; }
		long GetLivesPaymentPageId();
	}
}
