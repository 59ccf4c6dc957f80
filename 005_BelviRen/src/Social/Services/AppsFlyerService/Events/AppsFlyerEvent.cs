/*
 * Base analytics event that pairs a fixed name with a parameter dictionary. Subclasses fill the
 * dictionary in their constructors through the protected field.
 */
using System.Collections.Generic;

namespace BelviRen.Social.Services.AppsFlyerService.Events
{
    public class AppsFlyerEvent
    {
        private readonly string _eventName;
        protected readonly Dictionary<string, object> _values;

        public AppsFlyerEvent(string eventName)
        {
            _eventName = eventName;
            _values = new Dictionary<string, object>();
        }

        public string EventName { get { return _eventName; } }

        /// <summary>
        /// This returns the event's own dictionary, so callers can add or change entries after
        /// construction.
        /// </summary>
        public Dictionary<string, object> Values { get { return _values; } }
    }
}
