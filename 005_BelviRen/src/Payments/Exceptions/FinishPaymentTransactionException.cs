/*
 * Exception type that passes a ServerException unchanged to the BaseApiException base constructor.
 */
namespace BelviRen.Payments.Exceptions
{
    using Network;
    using MetroLog;

    public class FinishPaymentTransactionException : BaseApiException
    {
        public FinishPaymentTransactionException(ServerException ex)
            : base(ex)
        {
        }
    }
}
