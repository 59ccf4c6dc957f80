using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Pulse;

namespace BelviRen.Common
{
	/// <summary>
	/// Awaiting a thread environment (or SwitchContext.To(game)) resumes the method on that
	/// environment's thread: at once when already there, else through its synchronization context.
	/// </summary>
	public static class SwitchContext
	{
		public static ThreadEnvironmentAwaiter To(Game game)
		{
			return game.Platform.GameThreadEnvironment.GetAwaiter();
		}

		public static ThreadEnvironmentAwaiter GetAwaiter(this IThreadEnvironment environment)
		{
			return new ThreadEnvironmentAwaiter(environment);
		}
	}

	public struct ThreadEnvironmentAwaiter : INotifyCompletion
	{
		private readonly IThreadEnvironment _environment;

		public ThreadEnvironmentAwaiter(IThreadEnvironment environment)
		{
			_environment = environment;
		}

		public bool IsCompleted
		{
			get { return Environment.CurrentManagedThreadId == _environment.ManagedThreadId; }
		}

		public ThreadEnvironmentAwaiter GetAwaiter()
		{
			return this;
		}

		public void OnCompleted(Action continuation)
		{
			_environment.SynchronizationContext.Post(state => ((Action)state)(), continuation);
		}

		public void GetResult()
		{
		}
	}
}
