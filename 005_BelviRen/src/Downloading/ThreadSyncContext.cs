/*
 * Queues callbacks and runs them on one working thread. Post enqueues a work item and signals a
 * semaphore; Process, run on the working thread, waits for each signal and drains the queue. Send
 * needs SetWorkingThread first. Called on the working thread, it drains the queue inline through
 * its own item; otherwise it enqueues and blocks until the working thread has run the item. Queue
 * access is serialized by one lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BelviRen.Downloading
{
    public class ThreadSyncContext : SynchronizationContext
    {
        private readonly object _lockObject = new object();

        private readonly Queue<WorkItem> _workItems = new Queue<WorkItem>();

        private readonly SemaphoreSlim _sync = new SemaphoreSlim(0);

        private int _executingThreadId;

        public ThreadSyncContext()
        {
            // int.MinValue marks that no working thread has been set; SetWorkingThread rejects it,
            // and Send throws while it remains.
            _executingThreadId = int.MinValue;
        }

        public event Action<int> WorkingThreadChanged;

        public void SetWorkingThread(int threadId)
        {
            if (threadId == int.MinValue) throw new ArgumentNullException("threadId");

            // The event fires only when the id actually changes, so setting the same thread again
            // is silent.
            if (threadId != _executingThreadId)
            {
                _executingThreadId = threadId;

                if (WorkingThreadChanged != null)
                {
                    WorkingThreadChanged(threadId);
                }
            }
        }

        /// <summary>
        /// Runs items in FIFO order until it has executed breakingItem. With null it stops at the
        /// first empty dequeue, because a null dequeue then matches the break condition.
        /// </summary>
        private void ProcessQueue(WorkItem breakingItem)
        {
            WorkItem workItem;
            do
            {
                workItem = Dequeue();
                if (workItem != null)
                {
                    workItem.Execute();
                }
            } while (workItem != breakingItem);
        }

        private WorkItem Dequeue()
        {
            WorkItem result = null;

            lock (_lockObject)
            {
                if (_workItems.Count > 0)
                {
                    result = _workItems.Dequeue();
                }
            }
            return result;
        }

        private void Enqueue(WorkItem workItem)
        {
            lock (_lockObject)
            {
                _workItems.Enqueue(workItem);
            }
        }

        private int QueueLength()
        {
            lock (_lockObject)
            {
                return _workItems.Count;
            }
        }

        public void Process(CancellationToken canceletionToken)
        {
            do
            {
                // Each Post releases the semaphore once, but a single pass drains everything
                // queued, so later signals can produce passes that find the queue empty.
                _sync.Wait(canceletionToken);
                // An exception from a callback ends the pass and is discarded; items still queued
                // run on a later signalled pass.
                try
                {
                    ProcessQueue(null);
                }
                catch (Exception)
                {
                }
            } while (!canceletionToken.IsCancellationRequested);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Enqueue(new WorkItem(d, state, null));
            _sync.Release();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_executingThreadId == int.MinValue)
            {
                throw new InvalidOperationException("working thread not initialized");
            }

            if (Environment.CurrentManagedThreadId == _executingThreadId)
            {
                // On the working thread, waiting would block the only thread that could run the
                // item, so the caller drains the queue itself, and earlier items run first, which
                // keeps the order.
                var breakingItem = new WorkItem(d, state, null);
                Enqueue(breakingItem);
                _sync.Release(QueueLength());

                ProcessQueue(breakingItem);
            }
            else
            {
                // From another thread the caller blocks until the working thread runs the item and
                // sets the event; the event is set even if the callback throws.
                using (var wait = new ManualResetEventSlim())
                {
                    Enqueue(new WorkItem(d, state, wait));
                    _sync.Release();

                    wait.Wait();
                }
            }
        }

        private sealed class WorkItem
        {
            private readonly SendOrPostCallback _callback;
            private readonly object _state;
            private readonly ManualResetEventSlim _reset;

            public WorkItem(SendOrPostCallback callback, object state, ManualResetEventSlim reset)
            {
                if (callback == null) throw new ArgumentNullException("callback");

                _callback = callback;
                _state = state;
                _reset = reset;
            }

            public void Execute()
            {
                try
                {
                    _callback(_state);
                }
                finally
                {
                    if (_reset != null)
                    {
                        _reset.Set();
                    }
                }
            }
        }
    }
}
