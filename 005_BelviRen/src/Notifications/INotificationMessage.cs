/*
 * A notification's type, message and title are read-only, while When and Id can be set.
 */
using System;

namespace BelviRen.Notifications
{
    public interface INotificationMessage
    {
        string Type { get; }

        string Message { get; }

        string Title { get; }

        DateTime When { get; set; }

        string Id { get; set; }
    }
}
