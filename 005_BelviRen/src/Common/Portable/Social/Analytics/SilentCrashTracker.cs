/*
 * Turns an exception into a crash report and passes it to the crash sender. TrackException reads
 * the current user and app version, then builds a text trace that lists the device details, a
 * blank line and the exception, and passes the model to SendCrash. A separate helper reads the
 * most recent log through the log manager.
 */
using System;
using System.Linq;
using System.Text;
using BelviRen.Dev;
using BelviRen.Common.Portable.Social.Analytics.Models;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Common.Portable.Social.Analytics
{
    public class SilentCrashTracker : ISilentCrashTracker
    {
        /// <summary>
        /// Byte count, 200 * 1024 = 204800.
        /// </summary>
        private const int MaxLogSize = 200 * 1024;

        private readonly ISilentCrashSender _crashSender;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly ILocalFileSystem _fileSystem;
        private readonly IUserInfoHolder _userInfo;
        private readonly IApplicationInfo _appInfo;

        public SilentCrashTracker(
            ISilentCrashSender crashSender, IDeviceInfoProvider deviceInfoProvider,
            ILocalFileSystem fileSystem, IUserInfoHolder userInfo, IApplicationInfo appInfo )
        {
            _crashSender = crashSender;
            _deviceInfoProvider = deviceInfoProvider;
            _fileSystem = fileSystem;
            _userInfo = userInfo;
            _appInfo = appInfo;
        }


        /// <summary>
        /// Because this is async void, the caller gets no task to wait on, and control returns to
        /// the caller at the first await. A null user gives an empty UserId instead of null.
        /// </summary>
        public async void TrackException(Exception e)
        {
            var user = _userInfo.GetUserInfo();
            
            var crashModel = new CrashModel()
            {
                Trace = FormatTrace(e),
                UserId = user != null ? user.UserId : string.Empty,
                Contact = string.Format("Ver: {0}", _appInfo.AppVersion)
            };
                    
            await _crashSender.SendCrash(crashModel).ConfigureAwait(false);
        }

        private string FormatTrace(Exception e)
        {
            var device = _deviceInfoProvider.GetDeviceInfo();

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
            // DateTime.Now is local time, written in the current culture's format.
            sb.Append(string.Format("Date: {0}", DateTime.Now));
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);

            // Appending the exception writes its ToString output, which includes the type, the
            // message and the stack trace.
            sb.Append(e);
            return sb.ToString();
        }

        /// <summary>
        /// Asks the log manager for one log and returns the bytes of the first entry, or null when
        /// the result is empty.
        /// </summary>
        private byte[] GetLastLog()
        {
            var logData = SolrivexLogManager.GetLastLogs(_fileSystem, 1);
            if ( logData.Length > 0 )
            {
                return logData[0].Skip( Math.Min( MaxLogSize, logData.Length - MaxLogSize ) ).ToArray();
            }
            return null;
        }
    }
}
