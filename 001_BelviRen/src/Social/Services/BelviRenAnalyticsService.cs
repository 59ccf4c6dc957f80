namespace BelviRen.Social.Services
{
    using Analytics;
    using Analytics.Events;
    using System;

    public class BelviRenAnalyticsService : IAnalyticsService
    {
        #region Fields

        /// <summary>
        /// The tracker is lazy, so it is created only on the first client event.
        /// </summary>
        private readonly Lazy<IClientEventsTracker> _clientEventTracker;
        #endregion

        public BelviRenAnalyticsService(Lazy<IClientEventsTracker> clientEventTracker)
        {
            _clientEventTracker = clientEventTracker;
        }

        /// <summary>
        /// Screen views and string-based events are accepted but not recorded. Only IClientEvent
        /// instances reach the tracker.
        /// </summary>
        public void TrackScreen(string screen)
        {
        }

        public void TrackEvent(string category, string name)
        {
            // A missing label defaults to an empty string, and a missing value defaults to 0.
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
            _clientEventTracker.Value.TrackEvent(clientEvent);
        }
    }
}
