/*
 * Registers and unregisters for notifications, raises ReceiveMessage, and schedules or cancels
 * local pushes. SendLocalPush takes a TimeSpan while INotificationMessage.When is a DateTime.
 * Cancelling works either by title, message and type, or by a message object.
 */
using System;

namespace BelviRen.Notifications
{
    public interface INotificationsService
    {
        event Action<INotificationMessage> ReceiveMessage;

        void Register();
        void UnRegister();
        INotificationMessage SendLocalPush(string title, string message, string type, TimeSpan when, string id);
        INotificationMessage CancelLocalPush(string title, string message, string type);
        void CancelLocalPush(INotificationMessage pusNotification);
    }
}
