/*
 * Runs asynchronous operations one at a time behind a single-slot semaphore. The three Enqueue
 * overloads either build the operation through the executor, with or without constructor
 * arguments, or take a ready-made one. Each then hands it to InternalExecute, which holds the slot
 * for the whole run and logs failures instead of throwing them. The Enqueue methods are async
 * void, so a caller cannot await a given operation; WaitQueueAsync is the only way to wait on the
 * queue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MetroLog;
using BelviRen.Social.Operations;

namespace BelviRen.Common.Social.Operations
{
    public partial class OperationsQueue
    {

        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("OperationsQueue");
        private readonly IOperationExecutor _operationExecutor;
        private readonly SemaphoreSlim _semaphore;
        public OperationsQueue(IOperationExecutor operationExecutor)
        {
            _operationExecutor = operationExecutor;
            // An initial count of one makes the semaphore act as a lock, so at most one
            // operation's Execute is running at any moment.
            _semaphore = new SemaphoreSlim(1);
        }

        /// <summary>
        /// Because this is async void, it returns to the caller at the first await, and the caller
        /// has no task to observe for completion.
        /// </summary>
        public async void Enqueue<T>() where T : IAsyncOperation
        {
            var operation = (IAsyncOperation)_operationExecutor.InitOperation<T>();
            await InternalExecute(operation);
        }

        public async void Enqueue<T>(params object[] pars) where T : IAsyncOperation
        {
            var operation = (IAsyncOperation)_operationExecutor.InitOperation<T>(pars);
            await InternalExecute(operation);
        }

        public async void Enqueue(IAsyncOperation operation)
        {
            await InternalExecute(operation);
        }

        /// <summary>
        /// Runs the operation once the one before it has finished; a failure is logged and the
        /// queue goes on.
        /// </summary>
        private async Task InternalExecute(IAsyncOperation operation)
        {
            await _semaphore.WaitAsync();
            try
            {
                await operation.Execute();
            }
            catch (Exception e)
            {
                Log.Error("Queued operation failed: " + operation.GetType().Name, e);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task WaitQueueAsync()
        {
            // Taking the slot and at once giving it back waits until no operation holds it;
            // operations enqueued after this call are not waited for.
            await _semaphore.WaitAsync();
            _semaphore.Release();
        }
    }
}
