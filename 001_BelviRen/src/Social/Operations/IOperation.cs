/*
 * Cancellable async operations. The generic form hides Execute with new to return Task<T>, so a
 * call through IAsyncOperation reaches the plain Task version.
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
