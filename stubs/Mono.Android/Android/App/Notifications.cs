// Stands in for android.app's notifications, pending intents and alarms of Xamarin's Mono.Android.
// Nothing is shown or fired: the managers log what is posted, set or cancelled, and keep nothing.
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.App
{
	[Flags]
	public enum NotificationDefaults
	{
		Sound = 1,
		Vibrate = 2
	}

	[Flags]
	public enum NotificationFlags
	{
		AutoCancel = 0x10
	}

	[Flags]
	public enum PendingIntentFlags
	{
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x8000000
	}

	public enum AlarmType
	{
		ElapsedRealtime = 3
	}

	[Register("android/app/Notification")]
	public class Notification : Java.Lang.Object
	{
		public Notification()
		{
		}

		public Notification(int icon, string tickerText)
		{
		}

		/// <summary>
		/// These setters discard their values, unlike Android's Notification, whose fields keep
		/// them.
		/// </summary>
		public int Icon { set { } }
		public long[] Vibrate { set { } }
		public Android.Net.Uri Sound { set { } }
		public NotificationFlags Flags { set { } }
		public RemoteViews ContentView { set { } }

		public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
		{
		}

		public abstract class Style : Java.Lang.Object
		{
		}

		public class BigTextStyle : Style
		{
			public BigTextStyle BigText(string cs)
			{
				return this;
			}

			public BigTextStyle SetBigContentTitle(string title)
			{
				return this;
			}
		}

		public class Builder : Java.Lang.Object
		{
			public Builder(Context context)
			{
			}

			public Builder SetSmallIcon(int icon)
			{
				return this;
			}

			public Builder SetDefaults(NotificationDefaults defaults)
			{
				return this;
			}

			public Builder SetStyle(Style style)
			{
				return this;
			}

			/// <summary>
			/// Returns a blank notification, dropping whatever the builder was given.
			/// </summary>
			public Notification Build()
			{
				return new Notification();
			}
		}
	}

	[Register("android/app/NotificationManager")]
	public class NotificationManager : Java.Lang.Object
	{
		public void Notify(int id, Notification notification)
		{
			Console.Error.WriteLine("Android: notification " + id + " posted, never shown");
		}
	}

	[Register("android/app/PendingIntent")]
	public sealed class PendingIntent : Java.Lang.Object
	{
		/// <summary>
		/// Each call gives a new object and ignores the flags, whereas Android gives back one
		/// pending intent for a matching intent and request code.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent();
		}

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent();
		}
	}

	[Register("android/app/AlarmManager")]
	public class AlarmManager : Java.Lang.Object
	{
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Console.Error.WriteLine("Android: alarm set at " + triggerAtMillis + " ms (" + type + "), never fired");
		}

		public void Cancel(PendingIntent operation)
		{
			Console.Error.WriteLine("Android: alarm cancelled");
		}
	}
}
