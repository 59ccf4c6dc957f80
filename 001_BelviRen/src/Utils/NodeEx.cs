/*
 * Node helper that returns the Id of the node's first active state.
 */
using System.Linq;
using Pulse.Assets;
using Pulse.Fsm;
using Pulse.Scene;

namespace BelviRen.Utils
{
	public static class NodeEx
	{
		public static string GetActiveState(this Node node)
		{
			var state = node.StateMachine != null ?
				node.StateMachine.GetActiveStates().FirstOrDefault() :
				null;

			if (state != null)
			{
				return state.Id;
			}

			// Returns an empty string rather than null when there is no state machine or no active
			// state.
			return string.Empty;
		}
	}
}
