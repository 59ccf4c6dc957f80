/*
 * Holds one settable payment page; HasPaymentPage is true once a non-null page is set.
 */
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common
{
    public class PaymentPageHolder : IPaymentPageHolder
    {
        public PaymentPage PaymentPage { get; set; }

        public bool HasPaymentPage => PaymentPage != null;
    }
}
