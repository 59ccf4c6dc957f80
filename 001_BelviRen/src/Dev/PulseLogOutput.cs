/*
 * Forwards the Pulse engine's ILogOuput lines to a MetroLog logger named "Pulse" at Debug level,
 * which is below the Info-to-Fatal range that LogInitializer registers targets for.
 */
using Pulse.Dev;
using MetroLog;

namespace BelviRen.Dev
{
    internal class PulseLogOutput : ILogOuput
    {
        static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("Pulse");

        public void WriteLine(string format, params object[] args)
        {
            Log.Debug(format, args);
        }
    }
}
