/*
 * Holds a finished purchase's transaction, its payment status and the user data together as one
 * result object.
 */
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Network.Api.Common.Dto;



namespace BelviRen.Payments
{
	public class FinishPurchseResult
	{
		public PurchaseTransaction Transaction;

		public PaymentStatus Status;

		public User UserInfo;
	}
}
