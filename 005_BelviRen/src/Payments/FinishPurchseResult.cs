/*
 * Carries the outcome of finishing a purchase: the transaction, payment status, user data and an
 * error message.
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
        public string ErrorMessage;
    }
}
