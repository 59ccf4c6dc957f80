/*
 * A payment service that also exposes the ITransactionLifecycle events. Purchase takes a payment
 * option plus tracking data and yields a PaymentStatus.
 */
using System.Threading.Tasks;

using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Payments
{
    public interface IPaymentService : ITransactionLifecycle
    {
        void Inititalize();

        Task<PaymentStatus> Purchase(PaymentOption paymentOption, PurchaseTrackingData purchaseTrackingData);
    }
}
