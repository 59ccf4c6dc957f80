/*
 * Asynchronously looks up an IProduct by its product id.
 */
using System.Threading.Tasks;

namespace BelviRen.Payments
{
    public interface IProductStore
    {
        Task<IProduct> GetProductAsync(string productId);
    }
}
