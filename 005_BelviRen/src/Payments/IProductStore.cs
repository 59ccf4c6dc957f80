/*
 * Fetches an IProduct by its id asynchronously.
 */
using System.Threading.Tasks;

namespace BelviRen.Payments
{
    public interface IProductStore
    {
        Task<IProduct> GetProductAsync(string productId);
    }
}
