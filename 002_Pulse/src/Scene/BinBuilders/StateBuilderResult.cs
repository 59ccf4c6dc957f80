/*
 * Wraps the array of built states.
 */
using Pulse.Fsm;

namespace Pulse.Scene.BinBuilders
{
	public struct StateBuilderResult
	{
		public AbstractState[] States;
	}
}
