/*
 * Payment service that is set up through Inititalize, runs a Purchase for an option, a source and
 * a feature id, returns a PaymentStatus, and exposes the ITransactionLifecycle events.
 */
using System.Threading.Tasks;
using Pulse;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Payments
{
    public interface IPaymentService : ITransactionLifecycle
    {
        void Inititalize();
        Task<PaymentStatus> Purchase(PaymentOption paymentOption, PaymentSource source, long featureId);
    }
}
