/*
 * Forwards Pulse's log lines to a MetroLog logger named "Pulse" at Debug level, which is below the
 * Info threshold that LogInitializer sets for its file target.
 */
using MetroLog;
using Pulse.Dev;

namespace BelviRen.Dev
{
	internal class PulseLogOutput: ILogOuput
	{
		private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("Pulse");
		
		
		public PulseLogOutput()
		{
		}

		
		public void WriteLine(string format, params object[] args)
		{
			Log.Debug(format, args);
		}
	}
}
