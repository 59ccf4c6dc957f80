/*
 * Log sink that writes one line from a format string and its arguments.
 */
namespace Pulse.Dev
{
    public interface ILogOuput
    {
        void WriteLine(string format, params object[] args);
    }
}
