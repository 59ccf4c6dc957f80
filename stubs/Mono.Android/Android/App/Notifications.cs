// Stands in for android.app's notifications, pending intents and alarms of Xamarin's Mono.Android.
// The managers keep what is posted or set and drop what is cancelled; nothing is shown or fired.
using System;
using System.Collections.Generic;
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
			Icon = icon;
			TickerText = tickerText;
		}

		public int Icon { get; set; }
		public string TickerText { get; set; }
		public long[] Vibrate { get; set; }
		public Android.Net.Uri Sound { get; set; }
		public NotificationFlags Flags { get; set; }
		public NotificationDefaults Defaults { get; set; }
		public RemoteViews ContentView { get; set; }
		public string ContentTitle { get; private set; }
		public string ContentText { get; private set; }
		public PendingIntent ContentIntent { get; private set; }

		public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
		{
			ContentTitle = contentTitle;
			ContentText = contentText;
			ContentIntent = contentIntent;
		}

		public abstract class Style : Java.Lang.Object
		{
			internal string BigContentTitle { get; set; }
			internal string Text { get; set; }
		}

		public class BigTextStyle : Style
		{
			public BigTextStyle BigText(string cs)
			{
				Text = cs;
				return this;
			}

			public BigTextStyle SetBigContentTitle(string title)
			{
				BigContentTitle = title;
				return this;
			}
		}

		public class Builder : Java.Lang.Object
		{
			private readonly Notification _notification = new Notification();

			public Builder(Context context)
			{
			}

			public Builder SetSmallIcon(int icon)
			{
				_notification.Icon = icon;
				return this;
			}

			public Builder SetDefaults(NotificationDefaults defaults)
			{
				_notification.Defaults = defaults;
				return this;
			}

			public Builder SetStyle(Style style)
			{
				_notification.ContentTitle = style.BigContentTitle;
				_notification.ContentText = style.Text;
				return this;
			}

			public Notification Build()
			{
				return _notification;
			}
		}
	}

	[Register("android/app/NotificationManager")]
	public class NotificationManager : Java.Lang.Object
	{
		private readonly Dictionary<int, Notification> _posted = new Dictionary<int, Notification>();

		/// <summary>
		/// Posts the notification under its id, replacing one posted before with the same id.
		/// </summary>
		public void Notify(int id, Notification notification)
		{
			lock (_posted)
			{
				_posted[id] = notification;
			}
		}
	}

	[Register("android/app/PendingIntent")]
	public sealed class PendingIntent : Java.Lang.Object
	{
		private PendingIntent(Intent intent, int requestCode)
		{
			Intent = intent;
			RequestCode = requestCode;
		}

		internal Intent Intent { get; private set; }
		internal int RequestCode { get; private set; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(intent, requestCode);
		}

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(intent, requestCode);
		}

		/// <summary>
		/// Android's rule: two pending intents match when their request codes and intents match in
		/// action, data, type, component and categories; the extras do not count.
		/// </summary>
		internal bool Matches(PendingIntent other)
		{
			return RequestCode == other.RequestCode && Intent.Action == other.Intent.Action
				&& Intent.DataString == other.Intent.DataString && Intent.Type == other.Intent.Type
				&& Intent.Component == other.Intent.Component
				&& string.Join(" ", Intent.Categories ?? new string[0]) == string.Join(" ", other.Intent.Categories ?? new string[0]);
		}
	}

	[Register("android/app/AlarmManager")]
	public class AlarmManager : Java.Lang.Object
	{
		private readonly List<Tuple<AlarmType, long, PendingIntent>> _alarms = new List<Tuple<AlarmType, long, PendingIntent>>();

		/// <summary>
		/// Sets an alarm; one set before for a matching pending intent is replaced.
		/// </summary>
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			lock (_alarms)
			{
				_alarms.RemoveAll(a => a.Item3.Matches(operation));
				_alarms.Add(Tuple.Create(type, triggerAtMillis, operation));
			}
		}

		public void Cancel(PendingIntent operation)
		{
			lock (_alarms)
			{
				_alarms.RemoveAll(a => a.Item3.Matches(operation));
			}
		}
	}
}
