/*
 * Schedules, records and cancels local notifications and connects the app to GCM remote pushes.
 * The list of scheduled local messages is loaded as JSON from the store at construction and
 * written back after every change to it. Local pushes are AlarmManager broadcasts built by
 * CreateIntent, so a later cancel can rebuild the same PendingIntent. Remote messages and
 * registration ids arrive through events on the current SolrivexGcmService instance, which this
 * class re-attaches to whenever a new one is announced. It re-raises received messages as
 * ReceiveMessage and sends registration ids to the push API.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Notifications;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using Gcm.Client;
using Newtonsoft.Json;
using BelviRen.Common.Portable.Social.Analytics;
using Activity = Android.App.Activity;

namespace BelviRen.Android
{
    public class AndroidNotificationService : INotificationsService, IDisposable
    {
        private readonly string _senderId;
        private readonly PushApiService _pushService;
        private readonly ISessionHolder _sessionHolder;
        private readonly Activity _activity;
        private readonly LocalNotificationStore _store;
        private readonly ISilentCrashTracker _silentCrashTracker;
        /// <summary>
        /// Scheduled local messages; it is never null after construction, and Save mirrors it to
        /// the store.
        /// </summary>
        private readonly List<BaseNotificationMessage> _localNotifications;
        private SolrivexGcmService _gcmService;
        /// <summary>
        /// Guards Register and UnRegister so that a repeated call in the same state does nothing.
        /// </summary>
        private bool _isRegistered;

        public event Action<INotificationMessage> ReceiveMessage = p => { };

        public AndroidNotificationService(AndroidNotificationSettings settings, Activity activity,
            PushApiService pushService, ISessionHolder sessionHolder, LocalNotificationStore store, ISilentCrashTracker silentCrashTracker)
        {
            _senderId = settings.SenderId;
            _pushService = pushService;
            _sessionHolder = sessionHolder;
            _activity = activity;
            _store = store;
            _silentCrashTracker = silentCrashTracker;
            // Instance is null if the GCM service has not been created yet; the InstanceCreated
            // subscription below attaches to it once it is.
            GcmService = SolrivexGcmService.Instance;

            SolrivexGcmService.InstanceCreated += OnGcmServiceInstanceCreated;
            var json = _store.Load();

            // A parse failure is only tracked; a failure and a null result both end in an empty
            // list through the check below.
            try
            {
                _localNotifications = JsonConvert.DeserializeObject<List<BaseNotificationMessage>>(json);
            }
            catch (Exception ex)
            {
                _silentCrashTracker.TrackException(ex);
            }

            if (_localNotifications == null)
                _localNotifications = new List<BaseNotificationMessage>();
        }

        private void Save()
        {
            var json = JsonConvert.SerializeObject(_localNotifications);
            _store.Save(json);
        }

        private void OnGcmServiceInstanceCreated(SolrivexGcmService instance)
        {
            GcmService = instance;
        }

        protected SolrivexGcmService GcmService
        {
            get
            {
                return _gcmService;
            }
            set
            {
                // Handlers are detached from the previous instance first, so swapping instances
                // never leaves two services delivering into this object.
                if (_gcmService != null)
                {
                    _gcmService.MessageReceived -= GcmServiceOnMessageReceived;
                    _gcmService.Registered -= OnRegistered;
                }

                _gcmService = value;

                if (_gcmService != null)
                {
                    _gcmService.MessageReceived += GcmServiceOnMessageReceived;
                    _gcmService.Registered += OnRegistered;
                }
            }
        }

        public INotificationMessage CancelLocalPush(string title, string message, string type)
        {
            // Matches on message and type only; the title is not compared. Only the first match is
            // removed, the list is saved even when nothing matched, and in that case null is
            // returned.
            var notification = _localNotifications.Find(p => p.Message == message && p.Type == type);

            if (notification != null)
                _localNotifications.Remove(notification);

            Save();

            return notification;
        }

        public void Register()
        {
            try
            {
                if (_isRegistered) return;

                // The flag is set before the GCM calls, so if CheckDevice or CheckManifest throws,
                // the exception is tracked and later Register calls return early until UnRegister
                // resets the flag.
                _isRegistered = true;

                GcmClient.CheckDevice(_activity);
                GcmClient.CheckManifest(_activity);
                // Any existing registration is dropped before a new one is requested for the
                // sender id; the resulting id comes back through OnRegistered.
                GcmClient.UnRegister(_activity);
                GcmClient.Register(_activity, _senderId);

            }
            catch (Exception ex)
            {
                _silentCrashTracker.TrackException(ex);
            }
        }

        private async void OnRegistered(string registrationId)
        {
            // Runs only with a non-empty id, which is sent to the push API as DeviceToken together
            // with the current session token.
            if (GcmService != null && !string.IsNullOrEmpty(registrationId))
            {
                await FuncEx.Do(MaybeEx.Try(FuncEx.Make(() => _pushService.RegisterForPushNotifications(new RegisterForPushNotificationsRequest
                {
                    Session = _sessionHolder.SessionToken,
                    DeviceToken = registrationId
                }))));
            }
        }

        public void UnRegister()
        {
            if (_isRegistered == false) return;

            _isRegistered = false;

            GcmClient.UnRegister(_activity);
        }

        public INotificationMessage SendLocalPush(string title, string message, string type, TimeSpan when, string id)
        {
            var pendingIntent = CreateIntent(title, message, type);
            var alarmManager = (AlarmManager)_activity.GetSystemService(Context.AlarmService);
            // The alarm runs on the elapsed-since-boot clock, so it fires after the delay whatever
            // the wall clock does; a 30-minute delay adds 1,800,000 ms to the current elapsed
            // time.
            alarmManager.Set(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + (long)when.TotalMilliseconds, pendingIntent);

            // The stored copy records the due time as UTC now plus the delay; the id is kept only
            // here, not in the intent.
            var notificationMessage = new BaseNotificationMessage(type, message, title, DateTime.UtcNow + when,id);
            _localNotifications.Add(notificationMessage);
            Save();

            return notificationMessage;
        }

        public void CancelLocalPush(INotificationMessage message)
        {
            // A message of another INotificationMessage type becomes null here and nothing is
            // removed, but the alarm is still cancelled.
            _localNotifications.Remove(message as BaseNotificationMessage);
            Save();

            // Rebuilding the intent from the same title, message and type gives a matching
            // PendingIntent, which AlarmManager.Cancel needs to find the alarm.
            var pendingIntent = CreateIntent(message.Title, message.Message, message.Type);
            var alarmManager = (AlarmManager)_activity.GetSystemService(Context.AlarmService);
            alarmManager.Cancel(pendingIntent);
        }

        private PendingIntent CreateIntent(string title, string message, string type)
        {
            var intent = new Intent(_activity, typeof(SolrivexBroadcastReceiver));
            intent.PutExtra("message", message);
            intent.PutExtra("title", title);
            intent.PutExtra("notificationType", type);
            // The GCM receive action sends the local push through the same receiver and OnMessage
            // path as a server push.
            intent.SetAction("com.google.android.c2dm.intent.RECEIVE");
            intent.SetData(global::Android.Net.Uri.FromParts("localpush", JsonConvert.SerializeObject(new[] { title, message, type }), null));
            // The data built from title, message and type gives each distinct local push its own
            // slot, so only one with the same content replaces the pending one, and Cancel matches it.
            var pendingIntent = PendingIntent.GetBroadcast(_activity, 0, intent, PendingIntentFlags.CancelCurrent);
            return pendingIntent;
        }

        private void GcmServiceOnMessageReceived(BaseNotificationMessage message)
        {
            ReceiveMessage(message);
        }

        public void Dispose()
        {
            // Removes the static subscription so the static event no longer holds a reference to
            // this object.
            SolrivexGcmService.InstanceCreated -= OnGcmServiceInstanceCreated;
        }
    }
}
