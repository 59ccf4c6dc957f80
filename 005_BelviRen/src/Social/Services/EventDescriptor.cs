/*
 * Event caches, each attributed with a name string plus a sender type and a formatter type.
 */
using BelviRen.Common.Social.Analytics;
using BelviRen.Social.Analytics;

namespace BelviRen.Social.Services
{
    public enum EventDescriptor
    {
        /// <summary>
        /// The name string spells ClientEvetsCache, unlike the member name, so anything reading the
        /// attribute sees that exact text.
        /// </summary>
        [EventDescription("ClientEvetsCache", typeof(SpecificClientEventsSender), typeof(SpecificClientEventFormatter))]
        ClientEventsCache,

        [EventDescription("GenericClientEventsCache", typeof(GenericClientEventsSender), typeof(GenericClientEventFormatter))]
        GenericClientEventsCache

    }
}
