/*
 * Starts or initializes operations by type, passing params object arguments. The two-type
 * StartOperation yields the operation's result type R.
 */
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public interface IOperationExecutor
    {
        Task StartOperation<T>(params object[] pars) where T : IAsyncOperation;

        Task<R> StartOperation<T, R>(params object[] pars) where T : IAsyncOperationWithResult<R>;

        T InitOperation<T>(params object[] pars) where T : IAsyncOperation;
    }
}
