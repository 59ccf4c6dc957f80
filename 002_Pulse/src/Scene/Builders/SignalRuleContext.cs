/*
 * Signal name, source object and parameter objects for a signal rule.
 */
namespace Pulse.Scene.Builders
{
	public struct SignalRuleContext
	{
		public string SignalName;

		public object SignalSource;

		public object[] Params;
	}
}
