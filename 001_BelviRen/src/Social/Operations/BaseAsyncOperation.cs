/*
 * Base for cancellable async operations: each instance owns one token source, Execute passes its
 * token to the subclass's InternalExecute, and Cancel signals that same token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations {
    public abstract class BaseAsyncOperation : IAsyncOperation {
        protected readonly CancellationTokenSource CancellationSource;

        protected BaseAsyncOperation() {
            CancellationSource = new CancellationTokenSource();
        }

        #region IAsyncOperation implementation

        public void Cancel() {
            CancellationSource.Cancel();
        }

        public Task Execute() {
            return InternalExecute(CancellationSource.Token);
        }

        #endregion IAsyncOperation implementation
        protected abstract Task InternalExecute(CancellationToken token);
    }
}
