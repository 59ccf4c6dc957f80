/*
 * A debug-only registry that stores an object's hash code with the stack trace taken at its
 * Register call. UnRegister drops the entry again. Verify throws an Exception carrying that trace
 * while the entry remains.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Pulse.Dev
{
	public static class DisposeTracker
	{
		private static readonly ConcurrentDictionary<int, string> Map = new ConcurrentDictionary<int, string>();

		/// <summary>
		/// Because of Conditional DEBUG, calls to this method are left out of callers compiled
		/// without that symbol.
		/// </summary>
		[Conditional("DEBUG")]
		public static void Register (IDisposable o)
		{
			Map[o.GetHashCode()] = GetStackTrace();
		}

		private static string GetStackTrace()
		{
			return Environment.StackTrace;
		}

		[Conditional("DEBUG")]
		public static void Verify (IDisposable o)
		{
			string trace;
			Map.TryGetValue(o.GetHashCode(), out trace);

			if (trace != null)
			{
				throw new Exception(trace);
			}
		}

		[Conditional("DEBUG")]
		public static void UnRegister (IDisposable o)
		{
			string trace;
			Map.TryRemove(o.GetHashCode(), out trace);
		}
	}
}
