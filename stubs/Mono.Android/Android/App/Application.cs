// Stands in for android.app.Application of Xamarin's Mono.Android: the application's context, and
// the SynchronizationContext of its main thread. Like Android's main looper, that is one thread
// that runs posted work in order; an exception that escapes the work goes to
// AndroidEnvironment.UnhandledExceptionRaiser and, unhandled there, ends the process.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register("android/app/Application")]
	public class Application : ContextWrapper
	{
		private static readonly Lazy<Application> App = new Lazy<Application>(() => new Application());
		private static readonly Lazy<MainLooperContext> MainLooper = new Lazy<MainLooperContext>(() => new MainLooperContext());

		public Application()
			: base(null)
		{
		}

		public static Context Context
		{
			get { return App.Value; }
		}

		public static SynchronizationContext SynchronizationContext
		{
			get { return MainLooper.Value; }
		}

		private sealed class MainLooperContext : SynchronizationContext
		{
			private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
			private readonly Thread _thread;

			public MainLooperContext()
			{
				_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
				_thread.Start();
			}

			private void Loop()
			{
				SetSynchronizationContext(this);
				foreach (var work in _queue.GetConsumingEnumerable())
				{
					work();
				}
			}

			private static void Run(SendOrPostCallback d, object state)
			{
				try
				{
					d(state);
				}
				catch (Exception e)
				{
					if (!AndroidEnvironment.RaiseUnhandled(e))
					{
						Environment.FailFast("Unhandled exception on the main thread", e);
					}
				}
			}

			public override void Post(SendOrPostCallback d, object state)
			{
				_queue.Add(() => Run(d, state));
			}

			/// <summary>
			/// Runs the work on the main thread and waits for it; on the main thread itself it runs at once.
			/// </summary>
			public override void Send(SendOrPostCallback d, object state)
			{
				if (Thread.CurrentThread == _thread)
				{
					d(state);
					return;
				}
				System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
				using (var done = new ManualResetEventSlim())
				{
					_queue.Add(() =>
					{
						try
						{
							d(state);
						}
						catch (Exception e)
						{
							error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
						}
						done.Set();
					});
					done.Wait();
				}
				if (error != null)
				{
					error.Throw();
				}
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}
	}
}
