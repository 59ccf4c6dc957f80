/*
 * Sends client events to trackers that are resolved lazily from an Autofac lifetime scope and
 * cached, one per EventDescriptor value. GetTracker is the shared path: on a descriptor's first
 * use it reads that enum value's EventDescriptionAttribute and resolves a tracker built from the
 * attribute's settings. TrackEvent(IClientEvent) hands each event to the tracker for that event's
 * descriptor. SendOutCache asks the tracker of every declared descriptor to flush with the session
 * token.
 */
namespace BelviRen.Social.Services
{
    using Analytics;
    using Analytics.Events;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Autofac;
    using BelviRen.Common.Social.Analytics;

    public class BelviRenAnalyticsService : IAnalyticsService
    {
        #region Fields

        /// <summary>
        /// One tracker per event descriptor, each created only on the first event of its
        /// descriptor.
        /// </summary>
        private readonly Dictionary<EventDescriptor, IClientEventsTracker> _clientEventTrackers = new Dictionary<EventDescriptor, IClientEventsTracker>();
        /// <summary>
        /// Kept so that trackers, senders and formatters can be resolved on demand, long after
        /// construction.
        /// </summary>
        private readonly ILifetimeScope _scope;
        #endregion

        public BelviRenAnalyticsService(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public void TrackScreen(string screen)
        {
        }

        public void TrackEvent(string category, string name)
        {
            TrackEvent(category, name, string.Empty);
        }

        public void TrackEvent(string category, string name, string label)
        {
            TrackEvent(category, name, label, 0);
        }

        public void TrackEvent(string category, string name, string label, int value)
        {
        }

        public void TrackEvent(IClientEvent clientEvent)
        {
            GetTracker(clientEvent.GetEventDescriptor()).TrackEvent(clientEvent);
        }

        public void SendOutCache(string sessionToken)
        {
            // Enum.GetValues yields every declared descriptor, so a descriptor that never had an
            // event still gets its tracker created here before it is flushed.
            foreach (EventDescriptor descriptor in Enum.GetValues(typeof(EventDescriptor)))
            {
                GetTracker(descriptor).SendOutCache(sessionToken);
            }
        }

        /// <summary>
        /// The descriptor's EventDescription names the tracker's cache folder and the sender and
        /// formatter that the tracker is given.
        /// </summary>
        private IClientEventsTracker GetTracker(EventDescriptor descriptor)
        {
            // The dictionary is read and written from both TrackEvent and SendOutCache, and the
            // lock keeps the check and the insert together so one descriptor never gets two
            // trackers.
            lock (_clientEventTrackers)
            {
                IClientEventsTracker tracker;
                if (!_clientEventTrackers.TryGetValue(descriptor, out tracker))
                {
                    // Finds the enum field whose name matches the value and reads its attribute,
                    // so every descriptor value needs an EventDescriptionAttribute for the lines
                    // below to get their settings.
                    var description = typeof(EventDescriptor).GetRuntimeField(descriptor.ToString()).GetCustomAttribute<EventDescriptionAttribute>();
                    // TypedParameter matches the tracker's constructor parameters by type: the
                    // string gets the cache name, and the sender and formatter are resolved from
                    // the concrete types that the attribute names.
                    tracker = _scope.Resolve<IClientEventsTracker>(
                        new TypedParameter(typeof(string), description.CacheName),
                        new TypedParameter(typeof(IClientEventsSender), _scope.Resolve(description.SenderType)),
                        new TypedParameter(typeof(IClientEventFormatter), _scope.Resolve(description.FormatterType)));
                    _clientEventTrackers[descriptor] = tracker;
                }
                return tracker;
            }
        }
    }
}
