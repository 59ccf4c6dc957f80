/*
 * Gives one awaitable bool per payment situation, from being unable to pay, through the
 * transaction errors, to completion. PaymentCompleted is the only one that takes a message.
 */
using System.Threading.Tasks;

namespace BelviRen.Payments
{
    public interface IPaymentSituationsFacade
    {
        Task<bool> CanNotMakePayments();

        Task<bool> GetProductError();

        Task<bool> StartServerTransactionError();

        Task<bool> StartPaymentTransactionError();

        Task<bool> FinishServerTransactionError();

        Task<bool> PaymentCompleted(string msg);
    }
}
