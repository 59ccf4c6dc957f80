/*
 * Static entry point for logging. It starts the one-time MetroLog setup against the "$LOGS"
 * directory, switches the installed default configuration on and off, and reads back the newest
 * log files as whole byte arrays. Enabled reads and writes LogManagerFactory.DefaultConfiguration
 * directly.
 */
using System.Linq;
using IFile = BelviRen.Social.FileSystem.IFile;
using FileAccessMode = BelviRen.Social.FileSystem.FileAccessMode;
using OpenFileMode = BelviRen.Social.FileSystem.OpenFileMode;
using FileShareMode = BelviRen.Social.FileSystem.FileShareMode;
using MetroLog;
using BelviRen.Social.Services;

namespace BelviRen.Dev
{
	public static class SolrivexLogManager
	{
		public static void Initialize(ILocalFileSystem fileSystem)
		{
			var initializer = new LogInitializer(fileSystem, "$LOGS");
			initializer.Initialize();
		}

		
		public static bool Enabled
		{
			get { return LogManagerFactory.DefaultConfiguration.IsEnabled; }
			set { LogManagerFactory.DefaultConfiguration.IsEnabled = value; }
		}
		
		
		public static byte[][] GetLastLogs(ILocalFileSystem filesystem, int count)
		{
			// Files are ordered newest first by creation time. A count larger than the number of
			// files yields all of them, and a count of zero or less yields an empty array.
			IFile[] logFiles = filesystem.GetDirectory("$LOGS").GetFiles()
				.OrderByDescending(x => x.CreationTime)
				.Take(count)
				.ToArray();

			var logBuffers = new byte[logFiles.Length][];

			for (int i = 0; i < logFiles.Length; i++)
			{
				using (var stream = logFiles[i].Open(OpenFileMode.Open, FileAccessMode.Read, FileShareMode.ReadWrite))
				{
					// The buffer is sized from the file's Size as reported at this moment, and the
					// stream is read into it in one call.
					logBuffers[i] = new byte[logFiles[i].Size];
					stream.Read(logBuffers[i], 0, (int)logFiles[i].Size);
				}
			}
			
			return logBuffers;
		}
	}
}
