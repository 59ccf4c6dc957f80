/*
 * Writes each formatted log entry to the debugger output through MetroLog's asynchronous target.
 * The layout formats the entry before the lock is taken. A one-slot semaphore then lets only one
 * Debug.WriteLine run at a time, so concurrent entries don't interleave.
 */
using System;
using System.Diagnostics;
using System.Threading;
using MetroLog;
using MetroLog.Layouts;
using MetroLog.Targets;
using IFile = BelviRen.Social.FileSystem.IFile;

namespace BelviRen.Dev
{
	public class DebugOutputTarget : AsyncTarget
	{
		private readonly SemaphoreSlim _syncSemaphore;
		
		
		public DebugOutputTarget(Layout layout) : base(layout)
		{
			_syncSemaphore = new SemaphoreSlim(1);
		}


		protected override async System.Threading.Tasks.Task<LogWriteOperation> WriteAsyncCore(LogWriteContext context, LogEventInfo entry)
		{
			string formattedString = this.Layout.GetFormattedString(context, entry);

			await _syncSemaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				Debug.WriteLine(formattedString);
			}
			finally
			{
				_syncSemaphore.Release();
			}
			
			// Every entry is reported as written; an exception from the write propagates instead
			// of reaching this line.
			return new LogWriteOperation(this, entry, true);
		}
	}
}
