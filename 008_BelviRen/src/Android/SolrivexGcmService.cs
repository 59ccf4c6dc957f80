/*
 * Handles GCM intents as an Android service. Each constructed instance publishes itself as the
 * static Instance and raises InstanceCreated, which is how AndroidNotificationService attaches its
 * handlers. An incoming message is dropped unless the push flag in shared preferences allows it.
 * Otherwise its extras become a BaseNotificationMessage raised through MessageReceived, and a
 * status-bar notification is shown when MainActivity is not visible. Registration stores the flag
 * as enabled and raises Registered; unregistration stores it as disabled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Widget;
using BelviRen.Android.Common;
using Gcm.Client;
using Notification = Android.App.Notification;
using URLDecoder = Java.Net.URLDecoder;

using BelviRen.Notifications;

namespace BelviRen.Android
{
    [Service]
    public class SolrivexGcmService : GcmServiceBase
    {
        private MessageQueue<INotificationMessage> _messageQueue;
        /// <summary>
        /// Shared by all instances and incremented before each shown notification, so the first is
        /// 1 and each later one gets a new id and request code instead of replacing the previous
        /// one.
        /// </summary>
        private static int UniqueNotificationId = 0;
        private const string SharedPreferencesName = "com.solrivex.android.settings";
        private const string PushSettingName = "com.solrivex.android.settings.push";

        public static event Action<SolrivexGcmService> InstanceCreated = p => { };

        public SolrivexGcmService()
            : base("YOUR_GCM_SENDER_ID")
        {
            _messageQueue = new MessageQueue<INotificationMessage>();
            // A later instance overwrites this, so Instance and the event refer to the most recent
            // one.
            Instance = this;
            InstanceCreated(Instance);
        }

        public static SolrivexGcmService Instance { get; private set; }

        public MessageQueue<INotificationMessage> ReceivedMessages
        {
            get { return _messageQueue; }
        }

        public event Action<BaseNotificationMessage> MessageReceived = p => { };
        public event Action<string> Registered = p => { };

        protected override void OnMessage(Context context, Intent intent)
        {
            // With no stored value the flag reads as true, so pushes are shown until an
            // unregistration stores false.
            if (intent != null && intent.Extras != null && IsPushesEnabled(context))
            {
                var title = intent.Extras.GetString("title");
                var messageEncode = intent.Extras.GetString("message");
                // The message extra is URL-decoded as UTF-8; a missing one becomes an empty
                // string, while a missing title or type stays null.
                var message = messageEncode != null
                    ? URLDecoder.Decode(messageEncode, "UTF-8")
                    : string.Empty;
                var type = intent.Extras.GetString("notificationType");

                // DateTime.Today stamps the message with today's local date at midnight, not its
                // arrival time.
                var messageBody = new BaseNotificationMessage(type, message, title, DateTime.Today, string.Empty);

                MessageReceived(messageBody);

                if (MainActivity.IsVisible == false)
                    ShowUINotification(context, title, message, type);
            }
        }

        private bool NeedAllert
        {
            // True for local hours 10 through 21: at 21:59 sound and vibration are added, at 22:00
            // they are not.
            get { return DateTime.Now.Hour >= 10 && DateTime.Now.Hour < 22; }
        }

        private Notification CreateBigTextNotification(Context context, string title, string message,Intent uiIntent)
        {
            var nbuilder = new Notification.Builder(context);
            nbuilder.SetSmallIcon(Resource.Drawable.icon);

            if (NeedAllert)
                nbuilder.SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Vibrate);

            var bigTextStyle = new Notification.BigTextStyle();
            bigTextStyle.BigText(message);
            bigTextStyle.SetBigContentTitle(title);
            nbuilder.SetStyle(bigTextStyle);
            var notification = nbuilder.Build();
            // AutoCancel removes the notification when the user taps it.
            notification.Flags = NotificationFlags.AutoCancel;
           
            // The tap intent uses the current counter as its request code with UpdateCurrent, so
            // each notification keeps its own extras.
            notification.SetLatestEventInfo(context, title, message,
                   PendingIntent.GetActivity(context, UniqueNotificationId, uiIntent, PendingIntentFlags.UpdateCurrent));
            return notification;
        }

        private Notification CreateCustomLayoutNotification(Context context, string title, string message, Intent uiIntent)
        {
            // This path for older systems always sets sound and a vibration pattern of 500 ms
            // wait, 1500 ms on and 500 ms off, whatever NeedAllert says.
            var notification = new Notification(Resource.Drawable.icon, title)
            {
                Icon = Resource.Drawable.icon,
                Vibrate = new long[] { 500, 1500, 500 },
                Sound = RingtoneManager.GetDefaultUri(RingtoneType.Notification)
            };

            notification.Flags = NotificationFlags.AutoCancel;

            notification.SetLatestEventInfo(context, title, message,
                PendingIntent.GetActivity(context, UniqueNotificationId, uiIntent, PendingIntentFlags.UpdateCurrent));

            // GetIdentifier returns 0 when the layout resource is absent, and then the default
            // content set above is kept.
            var id = context.Resources.GetIdentifier("notification_layout", "layout", context.PackageName);

            if (id > 0)
            {
                var contentView = new RemoteViews(context.PackageName, id);
                contentView.SetTextViewText(context.Resources.GetIdentifier("title", "id", context.PackageName), title);
                contentView.SetTextViewText(context.Resources.GetIdentifier("message", "id", context.PackageName), message);
                notification.ContentView = contentView;
            }
            return notification;
        }

        private void ShowUINotification(Context context, string title, string message, string type)
        {
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            var uiIntent = new Intent(context, typeof(MainActivity));
            uiIntent.SetFlags(ActivityFlags.NewTask);
            uiIntent.SetFlags(ActivityFlags.FromBackground);
            uiIntent.PutExtra("notificationType", type);
            // Incremented before building, so the tap intent and Notify below share the same new
            // id.
            ++UniqueNotificationId;

            // BigTextStyle needs API level 16, so older systems get the custom layout version.
            var notification = (int)Build.VERSION.SdkInt >= 16
                ? CreateBigTextNotification(context, title, message, uiIntent)
                : CreateCustomLayoutNotification(context, title, message, uiIntent);

            if (notificationManager != null)
            {
                notificationManager.Notify(UniqueNotificationId, notification);
            }
        }

        protected override void OnRegistered(Context context, string registrationId)
        {
            // The flag is stored before Registered is raised; AndroidNotificationService listens
            // to this event and sends the id to the push API.
            EnablePushes(context, true);
            Registered(registrationId);
        }

        protected override void OnError(Context context, string errorId)
        {

        }

        protected override bool OnRecoverableError(Context context, string errorId)
        {
            return base.OnRecoverableError(context, errorId);
        }

        protected override void OnUnRegistered(Context context, string registrationId)
        {
            // Stores false so OnMessage drops later pushes until the next registration stores true
            // again.
            ISharedPreferences prefs = context.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
            ISharedPreferencesEditor prefsEditor = prefs.Edit();
            prefsEditor.PutBoolean(PushSettingName, false);
            prefsEditor.Apply();
        }

        private void EnablePushes(Context context, bool enable)
        {
            ISharedPreferences prefs = context.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
            ISharedPreferencesEditor prefsEditor = prefs.Edit();
            prefsEditor.PutBoolean(PushSettingName, enable);
            prefsEditor.Apply();
        }

        private bool IsPushesEnabled(Context context)
        {
            ISharedPreferences prefs = context.GetSharedPreferences(SharedPreferencesName, FileCreationMode.Private);
            return prefs.GetBoolean(PushSettingName, true);
        }
    }
}
