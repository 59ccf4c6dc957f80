/*
 * Adds a typed result to the base operation. Both the direct Execute call and the base class's run
 * path go through InternalExecuteWithResult.
 */
using System.Threading.Tasks;
using System.Threading;

namespace BelviRen.Social.Operations
{
    public abstract class BaseAsyncOperation<T> : BaseAsyncOperation, IAsyncOperationWithResult<T>
    {
        /// <summary>
        /// Uses the base class's cancellation source, so cancelling the operation also cancels this
        /// call.
        /// </summary>
        public Task<T> Execute()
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
