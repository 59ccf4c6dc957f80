/*
 * Formats a log entry as one pipe-separated line: local time, upper-case level, current managed
 * thread id, logger name and message. When the entry has an exception, its text is appended after
 * an arrow.
 */
using System;
using System.Linq;
using System.Text;
using MetroLog;
using MetroLog.Layouts;

namespace BelviRen.Dev
{
	public class SolrivexLogLayout : Layout
	{
		public SolrivexLogLayout()
		{
		}
		
		
		public override string GetFormattedString(LogWriteContext context, LogEventInfo info)
		{
			var builder = new StringBuilder();
			// The pattern gives, for example, 14:03:07:045, with the milliseconds after a colon
			// rather than a dot.
			builder.Append(info.TimeStamp.ToLocalTime().ToString("HH:mm:ss:fff"));
			builder.Append("|");
			builder.Append(info.Level.ToString().ToUpper());
			builder.Append("|");
			// The thread id is read when formatting runs, which in these targets is inside
			// WriteAsyncCore; it is not taken from the entry.
			builder.Append(Environment.CurrentManagedThreadId);
			builder.Append("|");
			builder.Append(info.Logger);
			builder.Append("|");
			builder.Append(info.Message);
			if (info.Exception != null)
			{
				builder.Append(" --> ");
				builder.Append(info.Exception);
			}
			return builder.ToString();
		}
	}
}
