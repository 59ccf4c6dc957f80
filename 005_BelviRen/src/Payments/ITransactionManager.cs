/*
 * Starts a transaction for an IProduct and raises TransactionRecovered with a transaction. It also
 * has Initialize, Deinitialize and a CanMakePayments flag.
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
