/*
 * INotificationMessage with all five properties publicly settable; NotificationServiceStub
 * rebuilds lists of it from stored JSON.
 */
using System;

namespace BelviRen.Notifications {
    public class NotificationMessageStub : INotificationMessage {

        public string Type { get; set; }

        public string Message { get; set; }

        public string Title { get; set; }

        public DateTime When { get; set; }

        public string Id { get; set; }
    }
}
