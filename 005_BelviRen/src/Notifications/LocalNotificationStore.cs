/*
 * Reads and writes one text file, PushNotificationsStore, in the "$SETTINGS" directory of the
 * given file system. Load returns the whole file as a string and Save replaces its contents with
 * the given data.
 */
using System;
using System.IO;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Network;
using BelviRen.Social.FileSystem;

namespace BelviRen.Notifications {
    public class LocalNotificationStore {
        private readonly ISilentCrashTracker _silentCrashTracker;
        private readonly IFile _storeFile;

        public LocalNotificationStore(Social.Services.ILocalFileSystem fileSystem, ISilentCrashTracker silentCrashTracker) {
            _silentCrashTracker = silentCrashTracker;
            IDirectory directory = fileSystem.GetDirectory("$SETTINGS");
            _storeFile = directory.GetFile(NotificationStoreFile);
        }

        public const string NotificationStoreFile = "PushNotificationsStore";

        public string Load() {
            // OpenOrCreate means the first Load on a new install creates the file and returns an
            // empty string instead of failing.
            Stream readStream = _storeFile.Open(OpenFileMode.OpenOrCreate, FileAccessMode.Read);
            using (var reader = new StreamReader(readStream)) {
                string loaded = reader.ReadToEnd();
                return loaded;
            }
        }

        public void Save(string data) {
            Stream writeStream = _storeFile.Open(OpenFileMode.Create, FileAccessMode.Write);
            lock (writeStream) {
                using (var writer = new StreamWriter(writeStream)) {
                    // Only the Write call is guarded; errors from Open or from flushing when the
                    // writer is disposed still reach the caller.
                    try {
                        writer.Write(data);
                    }
                    catch (Exception ex) {
                        _silentCrashTracker.TrackException(ex);
                    }
                }
            }
        }
    }
}
