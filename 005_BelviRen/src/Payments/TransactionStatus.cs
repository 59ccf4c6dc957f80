/*
 * Transaction result. Success is the default value 0.
 */
namespace BelviRen.Payments
{
    public enum TransactionStatus
    {
        Success,
        Canceled,
        Failed
    }
}
