/*
 * Native transaction manager. Initialize and Deinitialize set it up and tear it down, and
 * StartTransaction begins a transaction for a product. CanMakePayments reports availability, and
 * TransactionRecovered surfaces recovered transactions.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Payments
{
    public interface ITransactionManager
    {
        event Action<IPaymentTransaction> TransactionRecovered;

        Task<IPaymentTransaction> StartTransaction(IProduct product);

        void Initialize();        

        void Deinitialize();

        bool CanMakePayments { get; }
    }
}
