/*
 * Runs a dedicated worker thread that installs ThreadSyncContext as its synchronization context
 * and processes posted work until cancellation. Post queues work asynchronously, while Send blocks
 * the caller unless it is already on the worker.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Downloading
{
    public class TaskWorker
    {
        private readonly ThreadSyncContext _syncContext;

        public TaskWorker()
        {
            _syncContext = new ThreadSyncContext();
        }

        public void Run(CancellationToken canceletionToken)
        {
            Task.Factory.StartNew(() =>
                {
                    var threadId = Environment.CurrentManagedThreadId;
                    _syncContext.SetWorkingThread(threadId);
                    SynchronizationContext.SetSynchronizationContext(_syncContext);
                    
                    try
                    {
                        // Any exception thrown from the processing loop is swallowed and ends the
                        // worker thread.
                        _syncContext.Process(canceletionToken);
                    }
                    catch (Exception)
                    {
                    }
                },
                canceletionToken,
                TaskCreationOptions.LongRunning | TaskCreationOptions.DenyChildAttach | TaskCreationOptions.HideScheduler,
                TaskScheduler.Current);
        }

        public void Post(Action action)
        {
            _syncContext.Post(s => action(), null);
        }

        public void Send(Action action)
        {
            // Running inline on the worker keeps it from sending to itself and waiting on work
            // only it could process.
            if (_syncContext == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                _syncContext.Send(s => action(), null);
            }
        }
    }
}
