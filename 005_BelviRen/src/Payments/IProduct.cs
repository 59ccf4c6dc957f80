/*
 * A product id with its price, given as a double in a local currency code.
 */
namespace BelviRen.Payments
{
    public interface IProduct
    {
        double LocalCurrencyAmount { get; }

        string LocalCurrencyCode { get; }

        string ProductId { get; }
    }
}
