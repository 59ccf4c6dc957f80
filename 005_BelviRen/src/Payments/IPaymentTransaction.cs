/*
 * A transaction's id, validation info and signature, plus a Finish call.
 */
namespace BelviRen.Payments
{
    public interface IPaymentTransaction
    {
        string TransactionId { get; }

        string ValidationInfo { get; }

        string Signature { get; }

        void Finish();
    }
}
