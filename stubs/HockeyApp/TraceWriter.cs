// Stands in for HockeyApp's TraceWriter: it records a managed exception as a crash report for the
// crash manager. With no HockeyApp server here, the report is logged, with the contact, user and
// description that the listener gives.
using System;

namespace HockeyApp
{
	public static class TraceWriter
	{
		private static CrashManagerListener _listener;

		public static void Initialize(CrashManagerListener listener)
		{
			_listener = listener;
		}

		/// <summary>
		/// Logs the report of a crash (fatal) or of a caught exception.
		/// </summary>
		public static void WriteTrace(object exception, bool fatal)
		{
			var listener = _listener;
			Console.Error.WriteLine("HockeyApp: " + (fatal ? "crash" : "exception") + " report"
				+ (listener == null ? "" : " (" + listener.Contact + ", user " + listener.UserID + ")")
				+ ": " + exception
				+ (listener == null ? "" : Environment.NewLine + "Description: " + listener.Description));
		}
	}
}
