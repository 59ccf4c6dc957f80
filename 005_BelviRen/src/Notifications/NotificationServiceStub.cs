/*
 * Keeps local push notifications only as a JSON list saved through LocalNotificationStore; nothing
 * is scheduled or shown, and ReceiveMessage is never raised here. The constructor loads the list
 * and falls back to an empty one on a deserialization error or a null result. SendLocalPush
 * appends and the string overload of CancelLocalPush removes, each rewriting the whole file.
 * Register, UnRegister and the other CancelLocalPush overload do nothing.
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

        public NotificationServiceStub(IJsonSerializer serializer, LocalNotificationStore store) {
            _store = store;
            _serializer = serializer;
            string notifstore = _store.Load();
            try {
                _localNotifications = _serializer.Deserialize<List<NotificationMessageStub>>(notifstore);
            }
            catch (Exception) {
                //silent fail
            }
            if (_localNotifications == null) {
                _localNotifications = new List<NotificationMessageStub>();
            }
        }

        public event Action<INotificationMessage> ReceiveMessage;
        /// <summary>
        /// Matches on message and type only, ignoring title, and removes the first match; returns
        /// null when none is found, yet still rewrites the file.
        /// </summary>
        public INotificationMessage CancelLocalPush(string title, string message, string type) {
            var foundMessage = _localNotifications.FirstOrDefault(p => p.Message == message && p.Type == type);
            if (foundMessage != null) {
                _localNotifications.Remove(foundMessage);
            }
            Save();
            return foundMessage;
        }

        public void Register() {
        }

        public void UnRegister() {
        }

        public void CancelLocalPush(INotificationMessage notification) {
        }

        public INotificationMessage SendLocalPush(string title, string message, string type,
            TimeSpan when, string id) {
            var notification = new NotificationMessageStub {
                Message = message,
                Title = title,
                Type = type,
                When = DateTime.UtcNow + when,
                Id = id
            };
            _localNotifications.Add(notification);
            Save();
            return notification;
        }

        private void Save() {
            var resultJson = _serializer.Serialize(_localNotifications);
            _store.Save(resultJson);
        }
    }
}
