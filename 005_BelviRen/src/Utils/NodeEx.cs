/*
 * Returns the id of the first active state in a node's state machine, or an empty string when the
 * node has no state machine or no active state.
 */
using System.Linq;
using Pulse;
using Pulse.Fsm;
using Pulse.Scene;

namespace BelviRen.Utils
{
    // ReSharper disable once InconsistentNaming
    public static class NodeEx
	{
		public static string GetActiveState(this Node node)
		{
			AbstractState activeState = node.StateMachine != null ? node.StateMachine.GetActiveStates().FirstOrDefault() : null;
			return activeState != null ? activeState.Id : string.Empty;
		}
	}
}
