/*
 * The signal sender and name are read back through properties and set together by SetContext.
 */
namespace Pulse.Rules
{
	public interface ISignalRule
	{
		object SignalSender { get; }

		string SignalName { get; }

		void SetContext(object signalSender, string signalName);
	}
}
