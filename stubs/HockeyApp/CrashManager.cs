// Stands in for HockeyApp's CrashManager and CrashManagerListener (crash reporting). There is no
// HockeyApp server here: registration is logged, and a report is never sent.
using System;
using Android.Content;

namespace HockeyApp
{
	public static class CrashManager
	{
		public static void Register(Context context, string appIdentifier, CrashManagerListener listener)
		{
			Console.Error.WriteLine("HockeyApp: crash manager registered for app " + appIdentifier
				+ (listener != null && listener.ShouldAutoUploadCrashes() ? " (reports sent without asking)" : ""));
		}
	}

	/// <summary>
	/// What the app tells the crash manager about a report and how to send it.
	/// </summary>
	public abstract class CrashManagerListener : Java.Lang.Object
	{
		public virtual string Contact
		{
			get { return null; }
		}

		public virtual string Description
		{
			get { return null; }
		}

		public virtual string UserID
		{
			get { return null; }
		}

		public virtual bool IgnoreDefaultHandler()
		{
			return false;
		}

		public virtual bool ShouldAutoUploadCrashes()
		{
			return false;
		}
	}
}
