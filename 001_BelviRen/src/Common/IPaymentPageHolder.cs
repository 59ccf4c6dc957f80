/*
 * Holds a PaymentPage, with HasPaymentPage reporting whether one is currently set.
 */
using BelviRen.Social.Network.Api.Payment.Dto;
using Pulse;

namespace BelviRen.Common
{
    public interface IPaymentPageHolder
    {
        PaymentPage PaymentPage { get; set; }
        bool HasPaymentPage { get; }
    }
}
