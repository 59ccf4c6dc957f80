/*
 * Holds the GCM sender id for AndroidNotificationService, fixed at construction.
 */
namespace BelviRen.Android
{
    public class AndroidNotificationSettings
    {
        public AndroidNotificationSettings(string senderId)
        {
            SenderId = senderId;
        }

        public string SenderId { get; private set; }
    }
}
