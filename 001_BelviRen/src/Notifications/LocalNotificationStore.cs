/*
 * Keeps one string in the file "PushNotificationsStore" inside the "$SETTINGS" directory of the
 * given file system. Load opens the file in OpenOrCreate mode and returns all of its text. Save
 * opens the file in Create mode and writes the whole string, so the previous contents are replaced
 * rather than appended to.
 */
using System;
using System.IO;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace BelviRen.Notifications
{
    public class LocalNotificationStore
    {
        public const string NotificationStoreFile = "PushNotificationsStore";

        readonly ISilentCrashTracker _silentCrashTracker;
        readonly IFile _storeFile;

        public LocalNotificationStore(ILocalFileSystem fileSystem, ISilentCrashTracker silentCrashTracker)
        {
            _silentCrashTracker = silentCrashTracker;
            var settingsFolder = fileSystem.GetDirectory("$SETTINGS");
            _storeFile = settingsFolder.GetFile(NotificationStoreFile);
        }

        public string Load()
        {
            // The stream is disposed along with the reader when the using block ends.
            var stream = _storeFile.Open(OpenFileMode.OpenOrCreate, FileAccessMode.Read);
            using (var reader = new StreamReader(stream))
            {
               return  reader.ReadToEnd();
            }
          
        }

        public void Save(string data)
        {
            // Only exceptions thrown by Write are caught and passed to the crash tracker;
            // exceptions from Open, or from flushing when the writer is disposed outside the try,
            // reach the caller.
            var stream = _storeFile.Open(OpenFileMode.Create, FileAccessMode.Write);
            lock (stream)
            using (var writer = new StreamWriter(stream))
                try
                {
                    writer.Write(data);
                }
                catch (Exception e)
                {
                    _silentCrashTracker.TrackException(e);
                }
        }
    }
}
