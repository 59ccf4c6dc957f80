/*
 * Has the same two members as IAnalyticsService: TrackEvent and SendOutCache.
 */
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Social.Analytics
{
    public interface IClientEventsTracker
    {
        void TrackEvent(IClientEvent clientEvent);

        void SendOutCache(string sessionToken);
    }
}
