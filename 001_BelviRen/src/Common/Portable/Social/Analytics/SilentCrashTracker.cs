/*
 * Builds a crash report from an exception and hands it to the crash sender. FormatTrace awaits
 * device details and puts them as header lines above the exception text. GetLastLog attaches the
 * tail of the newest log. The current user's id and the app version fill the remaining fields.
 * Each call to TrackException makes one report and one send.
 */
using System;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using BelviRen.Common.Portable.Social.Analytics.Models;
using BelviRen.Dev;
using BelviRen.Network;
using BelviRen.Social.Services;

namespace BelviRen.Common.Portable.Social.Analytics
{
    public class SilentCrashTracker : ISilentCrashTracker
    {
        /// <summary>
        /// Upper bound in bytes on the log attached to a report: 204800 bytes.
        /// </summary>
        private const int MaxLogSize = 200 * 1024;

        private readonly ISilentCrashSender _crashSender;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ILocalFileSystem _fileSystem;
        private readonly IUserInfoHolder _userInfo;
        private readonly IApplicationInfo _appInfo;

        public SilentCrashTracker(
            ISilentCrashSender crashSender,
			IDeviceInfoProvider deviceInfoProvider,
			ILocalFileSystem fileSystem,
			IUserInfoHolder userInfo,
			IApplicationInfo appInfo)
        {
            _crashSender = crashSender;
            _deviceInfoProvider = deviceInfoProvider;
            _fileSystem = fileSystem;
            _userInfo = userInfo;
            _appInfo = appInfo;
        }

        public async Task TrackException(Exception e)
        {
            // With no user info, the report carries an empty user id instead of failing.
            var user = _userInfo.GetUserInfo();
            var crash = new CrashModel
                {
                    Trace = await FormatTrace(e),
                    Description = GetLastLog(),
                    UserId = user != null ? user.UserId : string.Empty,
                    Contact = string.Format("Ver: {0}", _appInfo.AppVersion)
                };
            // The report goes out only after the device lookup inside FormatTrace has finished.
            await _crashSender.SendCrash(crash).ConfigureAwait(false);
        }

        /// <summary>
        /// Header lines come first, one per line, then a blank line, then the exception appended
        /// through its ToString text, which includes its stack trace.
        /// </summary>
        private async Task<string> FormatTrace(Exception e)
        {
            var device = await _deviceInfoProvider.GetDeviceInfo();

            var sb = new StringBuilder();
            sb.Append(string.Format("Package: {0}", "com.example.belviren"));
            sb.Append(Environment.NewLine);

            sb.Append(string.Format("Version: {0}", device.AppVersion));
            sb.Append(Environment.NewLine);

            sb.Append(string.Format("OS: {0} {1}", device.Os, device.OsVersion));
            sb.Append(Environment.NewLine);

            sb.Append(string.Format("Manufacturer: {0}", device.VendorId));
            sb.Append(Environment.NewLine);

            sb.Append(string.Format("Model: {0}", device.Device));
            sb.Append(Environment.NewLine);

            // Uses the device's local time, not UTC.
            sb.Append(string.Format("Date: {0}", DateTime.Now));
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);

            sb.Append(e);

            return sb.ToString();
        }

        /// <summary>
        /// Asks for one log and keeps only its last MaxLogSize bytes. For a 300 KB log, 307200 -
        /// 204800 = 102400 bytes are skipped and 204800 bytes are kept. A log shorter than the
        /// limit gives a negative difference, which Math.Max turns into zero, so the whole log is
        /// kept. Returns null when no log exists.
        /// </summary>
        private byte[] GetLastLog()
        {
            var result = SolrivexLogManager.GetLastLogs(_fileSystem, 1);
            if (result.Length > 0)
            {
                return result[0].Skip(Math.Max(0, result[0].Length - MaxLogSize)).ToArray();
            }

            return null;
        }
    }
}
