/*
 * Sets up crash reporting. Initialize registers a HockeyApp crash manager with a listener that
 * uploads reports automatically, points TraceWriter at that listener and hooks three
 * unhandled-exception sources so that each exception is written as a trace. Reports carry the app
 * version as the contact, the current user id, and the end of the latest log as the description.
 * Calling Initialize again adds another set of handlers.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using HockeyApp;
using BelviRen.Dev;
using BelviRen.Social.Services;

namespace BelviRen.Android.Common
{
    public static class AndroidCrashHandler
    {
        private static bool _enabled = true;

        public static bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public static void Initialize(Activity activity, string hockeyAppId, ILocalFileSystem localFileSystem)
        {
            var listener = new AutosendCrashManagerListener(localFileSystem, new AndroidApplicationInfo(activity));
            CrashManager.Register(activity, hockeyAppId, listener);
            TraceWriter.Initialize(listener);

            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                StoreException(args.Exception);
                // Marks the Android exception as handled after it is stored, so the Android
                // runtime does not go on to treat it as unhandled.
                args.Handled = true;
            };

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                StoreException(args.ExceptionObject);
            };

            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                StoreException(args.Exception);
            };
        }

        private static void StoreException(object exceptionObject)
        {
            // Exceptions and other thrown objects go to separate WriteTrace overloads, and a null
            // object is ignored.
            var exception = exceptionObject as Exception;
            if (exception != null)
            {
                TraceWriter.WriteTrace(exception, true);
            }
            else if (exceptionObject != null)
            {
                TraceWriter.WriteTrace(exceptionObject, true);
            }
        }

        private class AutosendCrashManagerListener : CrashManagerListener
        {
            private readonly IApplicationInfo _info;
            private readonly ILocalFileSystem _fileSystem;
            /// <summary>
            /// Cap on the log bytes attached to a report: 200 * 1024 = 204800 bytes.
            /// </summary>
            private const int MaxLogSizeByte = 200 * 1024;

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
                get
                {
                    return string.Format("Ver: {0}", _info.AppVersion);
                }
            }

            public override string Description
            {
                get
                {
                    return GetLastLog();
                }
            }

            private string GetLastLog()
            {
                var logs = string.Empty;

                // Any failure reading or decoding the log, such as no log being present, gives an
                // empty description instead of breaking the report.
                try
                {
                    var buff = SolrivexLogManager.GetLastLogs(_fileSystem, 1)[0];
                    // Keeps only the last bytes of the log. For a 300000-byte log, Max(0, 300000 -
                    // 204800) = 95200 bytes are skipped, leaving 204800. A shorter log is kept
                    // whole.
                    buff = buff.Skip(Math.Max(0, buff.Length - MaxLogSizeByte)).ToArray();
                    logs = Encoding.Default.GetString(buff);
                }
                catch
                {
                    // ignored
                }

                return logs;
            }

            public override string UserID
            {
                get
                {
                    return UserInfoHolder.UserId ?? string.Empty;
                }
            }
        }
    }
}
