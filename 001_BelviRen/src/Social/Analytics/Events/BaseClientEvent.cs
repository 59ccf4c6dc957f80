/*
 * Base for client events: records the type name and a creation timestamp, and by default reports
 * the timestamp as a string with SessionState "online".
 */
namespace BelviRen.Social.Analytics.Events
{
	using System;
	using BelviRen.Social.Analytics.Models;

	public class BaseClientEvent : IClientEvent
	{
		public string EventType { get; set; }
		public long EventTs { get; set; }

		public BaseClientEvent(string eventType)
		{
			EventType = eventType;
			EventTs = GetTimestamp();
		}

		public virtual IClientEventModel GetModel()
		{
			return new BaseClientEventModel { EventTs = EventTs.ToString(), SessionState = "online"	};
		}

		protected long GetTimestamp()
		{
			// Whole seconds since 1970-01-01 UTC; the fraction is cut off, so 1.9 seconds becomes
			// 1.
			return (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
		}
	}
}
