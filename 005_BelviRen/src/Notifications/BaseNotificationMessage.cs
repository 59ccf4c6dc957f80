/*
 * Holds one notification's type, message, title, time and id, all set in the constructor; Type,
 * Message and Title cannot change afterwards, while When and Id have public setters.
 */
using System;

namespace BelviRen.Notifications {
    public class BaseNotificationMessage : INotificationMessage {
        public BaseNotificationMessage(string type, string message, string title, DateTime when, string id) {
            Type = type;
            Message = message;
            Title = title;
            When = when;
            Id = id;
        }

        public string Type { get; private set; }

        public string Message { get; private set; }

        public string Title { get; private set; }

        public DateTime When { get; set; }

        public string Id { get; set; }


    }
}
