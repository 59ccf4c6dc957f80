/*
 * Appends each formatted log entry as one line to a single file in the app's local file system.
 * Formatting and the file lookup happen outside the lock. A one-slot semaphore then lets only one
 * write at a time open the file in append mode, write the line, and dispose the stream, which
 * flushes it. The file is reopened for every entry, so no handle is held between writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MetroLog;
using MetroLog.Layouts;
using MetroLog.Targets;
using BelviRen.Social.Services;
using IFile = BelviRen.Social.FileSystem.IFile;

namespace BelviRen.Dev
{
	public class LogFileTarget: AsyncTarget
	{
		private readonly ILocalFileSystem _fileSystem;
		private readonly string _filePath;
		private readonly SemaphoreSlim _syncSemaphore;


		public LogFileTarget(Layout layout, ILocalFileSystem fileSystem, string filePath) : base(layout)
		{
			_fileSystem = fileSystem;
			_filePath = filePath;
			_syncSemaphore = new SemaphoreSlim(1);
		}


		protected override async Task<LogWriteOperation> WriteAsyncCore(LogWriteContext context, LogEventInfo entry)
		{
			string formattedString = this.Layout.GetFormattedString(context, entry);
			
			IFile file = _fileSystem.GetFile(_filePath);

			await _syncSemaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				// Read-write sharing lets other code, such as SolrivexLogManager.GetLastLogs, open
				// the same file while it is being appended to.
				using (var stream = file.Open(Social.FileSystem.OpenFileMode.Append, Social.FileSystem.FileAccessMode.Write, Social.FileSystem.FileShareMode.ReadWrite))
				using (var writer = new StreamWriter(stream))
				{
					await writer.WriteLineAsync(formattedString).ConfigureAwait(false);
				}
			}
			finally
			{
				_syncSemaphore.Release();
			}
			
			return new LogWriteOperation(this, entry, true);
		}
	}
}
