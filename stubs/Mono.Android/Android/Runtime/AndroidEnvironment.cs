// Stands in for Android.Runtime.AndroidEnvironment of Xamarin's Mono.Android: the event that sees an
// exception escape to the Android main loop before the process ends.
using System;

namespace Android.Runtime
{
	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception e)
		{
			Exception = e;
		}

		public Exception Exception { get; private set; }
		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		/// <summary>
		/// True when a handler marked the exception handled.
		/// </summary>
		internal static bool RaiseUnhandled(Exception e)
		{
			var handlers = UnhandledExceptionRaiser;
			if (handlers == null)
			{
				return false;
			}
			var args = new RaiseThrowableEventArgs(e);
			handlers(null, args);
			return args.Handled;
		}
	}
}
