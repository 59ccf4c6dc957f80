/*
 * API exception type for starting a payment transaction, built from a server exception.
 */
namespace BelviRen.Payments.Exceptions {
    using BelviRen.Network;

    public class StartPaymentTransactionException : BaseApiException {

        public StartPaymentTransactionException(ServerException ex) : base(ex) {
        }

    }
}
