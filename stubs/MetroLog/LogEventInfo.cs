// Stands in for MetroLog's LogEventInfo, LogWriteContext and LogWriteOperation: one logged entry,
// the context of its write, and the outcome a target reports for it.
using System;

namespace MetroLog
{
	public class LogEventInfo
	{
		internal LogEventInfo(LogLevel level, string logger, string message, Exception exception)
		{
			TimeStamp = DateTimeOffset.Now;
			Level = level;
			Logger = logger;
			Message = message;
			Exception = exception;
		}


		public DateTimeOffset TimeStamp { get; private set; }

		public LogLevel Level { get; private set; }

		public string Logger { get; private set; }

		public string Message { get; private set; }

		public Exception Exception { get; private set; }
	}


	/// <summary>
	/// Made once per logged entry and passed to every target and layout that handles it.
	/// </summary>
	public class LogWriteContext
	{
		internal LogWriteContext()
		{
		}
	}


	public class LogWriteOperation
	{
		public LogWriteOperation(Targets.Target target, LogEventInfo entry, bool success)
		{
			Target = target;
			Entry = entry;
			Success = success;
		}


		public Targets.Target Target { get; private set; }

		public LogEventInfo Entry { get; private set; }

		public bool Success { get; private set; }
	}
}
