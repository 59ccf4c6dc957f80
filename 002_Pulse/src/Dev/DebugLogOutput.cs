/*
 * Log output that accepts log lines and drops them, because its WriteLine body is empty.
 */
namespace Pulse.Dev
{
	public class DebugLogOutput : ILogOuput
	{
		public DebugLogOutput ()
		{
		}
		public void WriteLine (string format, params object[] args)
		{
		}
	}
}
