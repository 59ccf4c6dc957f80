/*
 * A notification's type, text and title, plus a settable time and id.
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
