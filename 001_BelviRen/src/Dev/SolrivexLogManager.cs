/*
 * Static entry point for logging. Initialize passes the fixed log directory to LogInitializer, and
 * Enabled reads and writes the IsEnabled flag of MetroLog's default configuration. GetLastLogs
 * reads the most recent files in that same directory as raw byte arrays, one array per file.
 */
using System.Linq;
using MetroLog;
using MetroLog.Layouts;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace BelviRen.Dev
{
    public static class SolrivexLogManager
    {
        public static void Initialize(ILocalFileSystem fileSystem)
        {
            new LogInitializer(fileSystem, LogDirPath).Initialize();
        }

        public static bool Enabled
        {
            get { return LogManagerFactory.DefaultConfiguration.IsEnabled; }
            set
            {
                LogManagerFactory.DefaultConfiguration.IsEnabled = value;
            }
        }

        public static byte[][] GetLastLogs(ILocalFileSystem filesystem, int count)
        {
            // Files are ordered newest first by CreationTime. With five files and count 3, three
            // arrays come back and result[0] is the newest file. A count of 0 or less gives an
            // empty array.
            var logFiles = filesystem.GetDirectory(LogDirPath).GetFiles().OrderByDescending(x => x.CreationTime).Take(count).ToArray();
            var result = new byte[logFiles.Length][];

            for (int i = 0; i < logFiles.Length; i++)
            {
                using (var readerStream = logFiles[i].Open(OpenFileMode.Open, FileAccessMode.Read))
                {
                    // Each buffer is sized from the file's reported Size and filled by a single
                    // Read call.
                    result[i] = new byte[logFiles[i].Size];
                    readerStream.Read(result[i], 0, (int)logFiles[i].Size);
                }
            }
            return result;
        }

        /// <summary>
        /// Shared by Initialize and GetLastLogs, so both address the same directory.
        /// </summary>
        private const string LogDirPath = "$LOGS";
    }

}
