/*
 * Holds the key names for a notification's title, message and type.
 */
namespace BelviRen.LanmezaAndroid.Notifications
{
    public static class AndroidNotificationConstants
    {
        public const string TitleKey = "title";
        public const string MessageKey = "message";
        public const string TypeKey = "notificationType";
    }
}
