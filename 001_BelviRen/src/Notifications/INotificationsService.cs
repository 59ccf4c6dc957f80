/*
 * Push notification service. It registers and unregisters and delivers incoming messages through
 * ReceiveMessage. It schedules a local push after a TimeSpan and returns its message, and cancels
 * a local push either by title, message and type or by the message object.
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
