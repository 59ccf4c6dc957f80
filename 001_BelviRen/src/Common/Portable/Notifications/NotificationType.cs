/*
 * Notification type strings; Score's value is upper case, while the other two are lower case.
 */
namespace BelviRen.Common.Portable.Notifications
{
    static class NotificationType
    {
        public const string Friend = "friend";
        public const string Gift = "gift";
        public const string Score = "SCORE";
    }
}
