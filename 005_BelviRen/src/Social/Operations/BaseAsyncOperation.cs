/*
 * Base for cancellable async operations. Each instance owns one CancellationTokenSource: Execute
 * passes its token to the subclass's InternalExecute, and Cancel signals it. The generic form
 * routes both Execute entry points to InternalExecuteWithResult, so a call through the non-generic
 * base runs the same work but discards the result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public abstract class BaseAsyncOperation : IAsyncOperation
    {
        protected readonly CancellationTokenSource CancellationSource;

        protected BaseAsyncOperation()
        {
            CancellationSource = new CancellationTokenSource();
        }

        public void Cancel()
        {
            CancellationSource.Cancel();
        }

        public Task Execute()
        {
            return InternalExecute(CancellationSource.Token);
        }

        protected abstract Task InternalExecute(CancellationToken token);
    }

    public abstract class BaseAsyncOperation<T> : BaseAsyncOperation, IAsyncOperationWithResult<T>
    {
        public new Task<T> Execute()
        {
            return InternalExecuteWithResult(CancellationSource.Token);
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            return InternalExecuteWithResult(token);
        }

        protected abstract Task<T> InternalExecuteWithResult(CancellationToken token);
    }
}
