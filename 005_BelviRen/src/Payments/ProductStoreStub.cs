/*
 * Product store that finds no products, since every lookup completes with null.
 */
namespace BelviRen.Payments {
    using System.Threading.Tasks;

    public class ProductStoreStub : IProductStore {
        public Task<IProduct> GetProductAsync(string productId) {
            return Task.FromResult<IProduct>(null);
        }
    }
}
