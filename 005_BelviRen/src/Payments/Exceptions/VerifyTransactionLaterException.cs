/*
 * API exception type for verify-later cases, built from a server exception.
 */
namespace BelviRen.Payments.Exceptions {
    using BelviRen.Network;

    public class VerifyTransactionLaterException : BaseApiException {

        public VerifyTransactionLaterException(ServerException ex) : base(ex) {
        }

    }
}
