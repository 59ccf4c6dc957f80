/*
 * Static debug logging that forwards lines to one output set through SetDefaultOutput. Both
 * methods are Conditional DEBUG, so their calls vanish without that symbol, and lines are dropped
 * while no output is set.
 */
using System.Diagnostics;

namespace Pulse.Dev
{
	public static class Log
	{
		private static ILogOuput _defaultOutput;
		
		[Conditional("DEBUG")]
		public static void SetDefaultOutput (ILogOuput output)
		{
			_defaultOutput = output;
		}

		[Conditional("DEBUG")]
		public static void WriteLine (string format, params object[] args)
		{
			if (_defaultOutput != null)
			{
				_defaultOutput.WriteLine(format, args);
			}
		}
	}
}
