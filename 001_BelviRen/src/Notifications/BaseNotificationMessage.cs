/*
 * Notification with Type, Message and Title fixed at construction, while When and Id stay publicly
 * settable afterwards.
 */
using System;

namespace BelviRen.Notifications
{
    public class BaseNotificationMessage : INotificationMessage
    {
        public BaseNotificationMessage(string type, string message, string title, DateTime when, string id)
        {
            Type = type;
            Message = message;
            Title = title;
            When = when;
            Id = id;
        }

        public string Type { get; private set; }

        public string Message { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// Unlike the three properties above, this one and Id can be changed after construction.
        /// </summary>
        public DateTime When { get; set; }

        public string Id { get; set; }
    }
}
