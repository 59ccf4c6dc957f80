/*
 * An INotificationMessage whose five properties are all publicly settable and which has no
 * constructor.
 */
using System;

namespace BelviRen.Notifications
{
    public class NotificationMessageStub : INotificationMessage
    {
        public string Type { get; set; }

        public string Message { get; set; }

        public string Title { get; set; }

        public DateTime When { get; set; }

        public string Id { get; set; }
    }
}
