using System;

namespace BelviRen.Social.Services
{
    /// <summary>
    /// Names the cache folder of an event descriptor, and the sender and formatter types of its
    /// events.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventDescriptionAttribute : Attribute
    {
        public EventDescriptionAttribute(string cacheName, Type senderType, Type formatterType)
        {
            CacheName = cacheName;
            SenderType = senderType;
            FormatterType = formatterType;
        }

        public string CacheName { get; private set; }
        public Type SenderType { get; private set; }
        public Type FormatterType { get; private set; }
    }
}
