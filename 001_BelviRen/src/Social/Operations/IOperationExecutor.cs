/*
 * IGiftReceiver raises GiftReceived with a nullable double. IOperationExecutor starts or only
 * initialises operations by type from loose object parameters, and its two-type form returns the
 * operation's result.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public interface IGiftReceiver
    {
        event Action<double?> GiftReceived;
    }

	public interface IOperationExecutor
    {
        Task StartOperation<T>(params object[] pars) where T : IAsyncOperation;
        Task<R> StartOperation<T, R>(params object[] pars) where T : IAsyncOperationWithResult<R>;
        T InitOperation<T>(params object[] pars) where T : IAsyncOperation;
    }
}
