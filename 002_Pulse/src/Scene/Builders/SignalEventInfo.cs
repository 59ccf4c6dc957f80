/*
 * An object source paired with a signal name string.
 */
namespace Pulse.Scene.Builders
{
	public struct SignalEventInfo
	{
		public object Source;

		public string SignalName;
	}
}
