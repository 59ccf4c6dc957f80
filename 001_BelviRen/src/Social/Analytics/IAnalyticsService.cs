/*
 * Analytics front end: screen tracking, TrackEvent overloads that add a label and then an int
 * value, and one overload that takes a whole IClientEvent.
 */
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Analytics.Models;

namespace BelviRen.Social.Analytics
{
    public interface IAnalyticsService
    {
        void TrackScreen(string screen);
        void TrackEvent(string category, string name);
        void TrackEvent(string category, string name, string label);
        void TrackEvent(string category, string name, string label, int value);
        void TrackEvent(IClientEvent clientEvent);
    }
}
