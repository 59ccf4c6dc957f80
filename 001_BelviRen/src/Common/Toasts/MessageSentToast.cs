/*
 * Message-sent toast: only the base state switch, with no extra content.
 */
namespace BelviRen.Common.Toasts
{
    public class MessageSentToast : Toast
    {
        public MessageSentToast() : base(Type.MessageSent)
        {
        }
    }
}
