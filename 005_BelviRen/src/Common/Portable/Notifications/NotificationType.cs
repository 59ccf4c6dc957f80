/*
 * Internal notification type strings. Score is uppercase while the others are lowercase, which
 * matters to any case-sensitive comparison.
 */
namespace BelviRen.Common.Portable.Notifications
{
    internal static class NotificationType
    {
        public const string Friend = "friend";

        public const string Gift = "gift";
        
        public const string Score = "SCORE";
    }    
}
