/*
 * Always returns a completed task whose product is null, whatever the id.
 */
using System.Threading.Tasks;

namespace BelviRen.Payments
{
    public class ProductStoreStub : IProductStore
    {
        public Task<IProduct> GetProductAsync(string productId)
        {
            return Task.FromResult((IProduct) null);
        }
    }
}
