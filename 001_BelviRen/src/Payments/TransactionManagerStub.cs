/*
 * Does no payment work: CanMakePayments is always false, StartTransaction returns a null
 * transaction, the lifecycle methods are empty and TransactionRecovered is never raised.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Payments
{
    public class TransactionManagerStub : ITransactionManager
    {
        public Task<IPaymentTransaction> StartTransaction(IProduct product)
        {
            return Task.FromResult((IPaymentTransaction)null);
        }

        public void Initialize()
        {
        }

        public void Deinitialize()
        {
        }

        public event Action<IPaymentTransaction> TransactionRecovered;

        public bool CanMakePayments { get { return false; } }
    }
}
