/*
 * A product id with its price as a local currency amount and currency code.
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
