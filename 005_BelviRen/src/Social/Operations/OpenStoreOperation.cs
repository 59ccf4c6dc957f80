/*
 * Two operations hand off to the store service: one opens the store page for this app and the
 * other opens a given app id. Each call is made synchronously, and each operation then returns an
 * already completed task.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Utils;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class OpenStoreOperation : BaseAsyncOperation
    {
        private readonly IStore _store;

        public OpenStoreOperation(IStore store)
        {
            _store = store;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            _store.OpenMe();
            // Task.FromResult yields a finished Task, so the operation completes as soon as the
            // store call returns.
            return Task.FromResult(VoidType.Value);
        }
    }

    public class OpenStoreAppOperation : BaseAsyncOperation
    {
        private readonly string _appId;
        private readonly IStore _store;

        public OpenStoreAppOperation(string appId, IStore store)
        {
            _appId = appId;
            _store = store;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            _store.OpenApp(_appId);
            return Task.FromResult(VoidType.Value);
        }
    }
}
