using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pulse.Internal
{
	/// <summary>
	/// The game's thread: the one that made the environment, or the last one that called
	/// AssignThread, with the synchronization context it had then and a task scheduler that runs
	/// tasks through that context.
	/// </summary>
	internal sealed class ThreadEnvironment : IThreadEnvironment
	{
		public ThreadEnvironment()
		{
			AssignThread();
		}

		public int ManagedThreadId { get; private set; }

		public SynchronizationContext SynchronizationContext { get; private set; }

		public TaskScheduler TaskScheduler { get; private set; }

		public void AssignThread()
		{
			ManagedThreadId = Environment.CurrentManagedThreadId;
			SynchronizationContext = SynchronizationContext.Current;
			TaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
		}
	}
}
