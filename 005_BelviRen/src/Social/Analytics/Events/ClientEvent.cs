/*
 * Base for client events: it records the event type string and a creation timestamp, and leaves
 * building the model to subclasses, which may also override the cache descriptor.
 */
using System;
using BelviRen.Social.Services;

namespace BelviRen.Social.Analytics.Events
{
	public abstract class ClientEvent : IClientEvent
	{
		protected ClientEvent(string eventType)
		{
			EventType = eventType;
			EventTs = GetTimestamp();
		}

		public string EventType { get; set; }

		public long EventTs { get; set; }

        public virtual EventDescriptor GetEventDescriptor()
        {
            return EventDescriptor.ClientEventsCache;
        }

        public abstract IClientEventModel GetModel();

		/// <summary>
		/// Returns whole seconds since the Unix epoch; the cast truncates the fraction.
		/// </summary>
		protected long GetTimestamp()
		{
			return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
		}
	}
}
