/*
 * Builds one pipe-separated log line from local time with milliseconds, upper-case level, the
 * managed id of the thread running the formatter, logger name and message, with the exception text
 * appended after an arrow when one is attached.
 */
using System;
using System.Text;
using MetroLog;
using MetroLog.Layouts;

namespace BelviRen.Dev
{
    public class SolrivexLogLayout : Layout
    {
        public override string GetFormattedString( LogWriteContext context, LogEventInfo info )
        {
            var builder = new StringBuilder();

            // The milliseconds follow a colon, not a dot, e.g. 14:05:09:042.
            builder.Append( info.TimeStamp.ToLocalTime().ToString( "HH:mm:ss:fff" ) );
            builder.Append( "|" );
            builder.Append( info.Level.ToString().ToUpper() );
            builder.Append( "|" );
            // This is the thread running this method, not a value stored in the entry.
            builder.Append( Environment.CurrentManagedThreadId );
            builder.Append( "|" );
            builder.Append( info.Logger );
            builder.Append( "|" );
            builder.Append( info.Message );

            if ( info.Exception != null )
            {
                builder.Append( " --> " );
                // Appending the exception object uses its ToString, which includes type, message
                // and stack trace.
                builder.Append( info.Exception );
            }

            return builder.ToString();
        }
    }
}
