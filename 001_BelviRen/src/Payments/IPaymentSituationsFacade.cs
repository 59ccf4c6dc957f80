/*
 * One async bool-returning hook per payment situation: five error cases, plus completion, which
 * takes a message string.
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
