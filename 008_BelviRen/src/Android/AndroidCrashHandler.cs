/*
 * Sends crashes to HockeyApp. Initialize registers a listener that uploads reports automatically
 * and attaches the app version, the user id and the tail of the latest log. It also hooks the
 * Android, AppDomain and unobserved-task exception events so that each exception is written
 * through TraceWriter. Each call to Initialize adds these handlers again.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Runtime;
using Android.OS;
using Android.Util;

using HockeyApp;

using BelviRen.Dev;
using BelviRen.Social.Services;
using BelviRen.Social.FileSystem;

namespace BelviRen.Android
{
	public static class AndroidCrashHandler
	{
		private class AutosendCrashManagerListener : CrashManagerListener
		{
			/// <summary>
			/// This caps how many bytes of the newest log go into a report's description.
			/// </summary>
			private const int MaxLogSizeByte = 200 * 1024; // 200KB

			private readonly IApplicationInfo _info;
			private readonly ILocalFileSystem _fileSystem;

			public AutosendCrashManagerListener(ILocalFileSystem fileSystem, IApplicationInfo info)
			{
				_info = info;
				_fileSystem = fileSystem;
			}

			public override bool IgnoreDefaultHandler()
			{
				return true;
			}

			public override bool ShouldAutoUploadCrashes()
			{
				return true;
			}

			public override string Contact
			{
				get { return string.Format("Ver: {0}", _info.AppVersion); }
			}

			public override string Description
			{
				get { return GetLastLog(); }
			}

			private string GetLastLog()
			{
				var result = string.Empty;
				try
				{
					// If no log can be read, or anything else throws, the catch leaves the
					// description empty.
					var logs = SolrivexLogManager.GetLastLogs(_fileSystem, 1);
					var content = logs[0];

					// Keeps only the last 200KB. A 300,000-byte log skips 95,200 bytes and keeps
					// 204,800, and Math.Max keeps shorter logs whole.
					content = content.Skip(Math.Max(0, content.Length - MaxLogSizeByte)).ToArray();
					result = Encoding.Default.GetString(content);
				}
				catch
				{
				}
				return result;
			}

			public override string UserID
			{
				get { return UserInfoHolder.UserId ?? string.Empty; }
			}
		}

		private static bool _enabled = true;

		public static bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public static void Initialize(Activity activity, string hockeyAppId, ILocalFileSystem localFileSystem)
		{
			var autosend = new AutosendCrashManagerListener(localFileSystem, new AndroidApplicationInfo(activity));
			CrashManager.Register(activity, hockeyAppId, autosend);
			TraceWriter.Initialize(autosend);

			AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
			{
				StoreException(args.Exception);
				// Marks the exception as handled for the Android runtime once it has been stored.
				args.Handled = true;
			};

			AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
			{
				StoreException(args.ExceptionObject);
			};

			TaskScheduler.UnobservedTaskException += (sender, args) => {
				StoreException(args.Exception);
			};
		}

		/// <summary>
		/// Objects that are not Exception are still traced, and a null object is ignored.
		/// </summary>
		private static void StoreException(object exceptionObject) {
			var ex = exceptionObject as Exception;
			if (ex != null)
			{
				TraceWriter.WriteTrace(ex, true);
			}
			else if (exceptionObject != null)
			{
				TraceWriter.WriteTrace(exceptionObject, true);
			}
		}
	}
}
