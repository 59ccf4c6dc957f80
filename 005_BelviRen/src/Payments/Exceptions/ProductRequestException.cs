/*
 * Purchase exception subtype for product requests, built from a message only.
 */
namespace BelviRen.Payments.Exceptions {
    public class ProductRequestException : PurchaseException {
        public ProductRequestException(string msg) : base(msg) { }
    }
}
