/*
 * Toast of type MessageSent with no extra content.
 */
namespace BelviRen.Common.Toasts
{
	public class MessageSentToast : Toast
	{
		public MessageSentToast() : base (Type.MessageSent)
		{}
	}
}
