/*
 * Shared key names for a notification's title, message and type fields.
 */
using Android.Content;
using Android.App;

namespace BelviRen.Android.Common
{
	public static class AndroidNotificationConstants
	{
		public const string TitleKey = "title";

		public const string MessageKey = "message";

		public const string TypeKey = "notificationType";
	}
}
