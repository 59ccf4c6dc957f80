/*
 * Keeps local push notifications in an in-memory list persisted as JSON instead of scheduling them
 * with the platform. The constructor loads the stored JSON and falls back to an empty list when
 * deserializing throws or yields null. SendLocalPush appends a message, the string overload of
 * CancelLocalPush removes a matching one, and both rewrite the whole list through Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Network;

namespace BelviRen.Notifications {
    public class NotificationServiceStub : INotificationsService {
        private readonly LocalNotificationStore _store;
        private readonly List<NotificationMessageStub> _localNotifications;
        private readonly IJsonSerializer _serializer;
        public NotificationServiceStub (IJsonSerializer serializer, LocalNotificationStore store)
        {
            _store = store;
            _serializer = serializer;

            var json = _store.Load();
            // Any deserialization error is swallowed; the null check below then starts an empty
            // list.
            try{
                _localNotifications = serializer.Deserialize<List<NotificationMessageStub>>(json);
            }catch(Exception){
            }
            if (_localNotifications == null) {
                _localNotifications = new List<NotificationMessageStub> ();
            }
        }

        #region INotificationsService implementation

        public event Action<INotificationMessage> ReceiveMessage;

        public INotificationMessage CancelLocalPush (string title, string message, string type)
        {
            // Matches on message and type only; the title argument is ignored, and only the first
            // match is removed.
            var notification = _localNotifications.FirstOrDefault (p => p.Message == message && p.Type == type);
            if (notification != null) {
                _localNotifications.Remove (notification);
            }
            // Saves even when nothing matched, and returns null in that case.
            Save ();
            return notification;
        }

        public void Register ()
        {
        }

        public void UnRegister ()
        {
        }


        public void CancelLocalPush (INotificationMessage notification)
        {

        }

        public INotificationMessage SendLocalPush (string title, string message, string type, TimeSpan when, string id)
        {
            var notificationStub = new NotificationMessageStub () {
                Message = message,
                Title = title,
                Type = type,
                When = (DateTime.UtcNow) + when,
                Id = id
            };
            _localNotifications.Add (notificationStub);
            Save ();
            return notificationStub;
        }

        #endregion
        void Save(){
            var json = _serializer.Serialize(_localNotifications);
            _store.Save(json);
        }
    }
}
