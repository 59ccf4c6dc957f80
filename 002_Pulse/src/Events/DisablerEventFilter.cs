/*
 * An event filter that matches events by exact runtime type against a fixed list of types.
 * FilterEvent ignores the listener, and it returns false when the list is empty.
 */
using System;
using System.Collections.Generic;

namespace Pulse.Events
{
	public class DisablerEventFilter : IEventFilter
	{
		#region Private fields
		private readonly IEnumerable<Type> _eventTypes;
		#endregion

		#region Constructors
		public DisablerEventFilter(IEnumerable<Type> eventTypes)
		{
			_eventTypes = eventTypes;
		}

		public DisablerEventFilter(params Type[] eventTypes)
		{
			_eventTypes = eventTypes;
		}
		#endregion
		#region Public methods
		public bool FilterEvent(IEventListener listener, Event e)
		{
			bool result = false;
			foreach (var eventType in _eventTypes)
			{
				// The comparison uses type equality, so a subclass of a listed type does not
				// match. The loop stops at the first hit.
				result |= e.GetType() == eventType;
				if (result) break;
			}
			return result;
		}

		#endregion
	}
}
