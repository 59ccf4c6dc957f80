/*
 * Result of action building: interval actions and the connectors that go with them.
 */
using Pulse.Actions.Interval;

namespace Pulse.Scene.BinBuilders
{
	public struct ActionBuilderResult
	{
		public AbstractIntervalAction[] Actions;

		public IConnector[] Connectors;
	}
}
