/*
 * A store transaction with an id, validation info and a signature, plus Finish.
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
