/*
 * Stands in for a transaction manager when no payments are possible: CanMakePayments is false,
 * StartTransaction completes with null, and setup and teardown do nothing.
 */
namespace BelviRen.Payments {
    using System;
    using System.Threading.Tasks;

    public class TransactionManagerStub : ITransactionManager {
        public event Action<IPaymentTransaction> TransactionRecovered;
        public Task<IPaymentTransaction> StartTransaction(IProduct product) {
            return Task.FromResult<IPaymentTransaction>(null);
        }
        public void Initialize() { }
        public void Deinitialize() { }
        public bool CanMakePayments { get { return false; } }
    }
}
