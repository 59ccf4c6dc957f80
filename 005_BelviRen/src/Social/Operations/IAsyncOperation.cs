/*
 * A cancelable async operation. The generic variant hides Execute with new so that it returns
 * Task<T>.
 */
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public interface IAsyncOperation
    {
        Task Execute();

        void Cancel();
    }

    public interface IAsyncOperationWithResult<T> : IAsyncOperation
    {
        new Task<T> Execute();
    }
}
