/*
 * Runs posted actions on one long-running thread. Run starts a task that makes ThreadSyncContext
 * current for that thread and processes it until cancellation, discarding any exception that
 * escapes. Post queues an action on the context. Send runs the action inline when the caller is
 * already on the worker's context, and otherwise passes it to the context's Send.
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
				int threadId = Environment.CurrentManagedThreadId;
				_syncContext.SetWorkingThread(threadId);
				SynchronizationContext.SetSynchronizationContext(_syncContext);
				try
				{
					_syncContext.Process(canceletionToken);
				}
				catch (Exception)
				{
				}
			}, canceletionToken, TaskCreationOptions.LongRunning | TaskCreationOptions.DenyChildAttach | TaskCreationOptions.HideScheduler, TaskScheduler.Current);
		}

		public void Post(Action action)
		{
			_syncContext.Post(SendOrPostCallback, null);
			
			void SendOrPostCallback(object _)
		    {
		        action();
		    }
		}

		public void Send(Action action)
		{
			if (_syncContext == SynchronizationContext.Current)
			{
				action();
			}
			else
			{
				SendOrPostCallback pCallback = _ => action();

				_syncContext.Send(pCallback, null);
			}
		}
	}
}
