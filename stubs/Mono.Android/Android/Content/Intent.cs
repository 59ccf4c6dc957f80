// Stands in for android.content.Intent of Xamarin's Mono.Android: an action, data, type, the
// component it names and its extras, kept as given (nothing reads its categories or flags back).
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		FromBackground = 0x4,
		NewTask = 0x10000000
	}

	[Register("android/content/Intent")]
	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraOriginatingUri = "android.intent.extra.ORIGINATING_URI";

		private Bundle _extras;

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		/// <summary>
		/// An explicit intent for the component of the given class in this package.
		/// </summary>
		public Intent(Context packageContext, System.Type type)
		{
			Component = type;
		}

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public System.Type Component { get; private set; }

		public string DataString
		{
			get { return Data == null ? null : Data.ToString(); }
		}

		public string Scheme
		{
			get { return Data == null ? null : Data.Scheme; }
		}

		/// <summary>
		/// A copy of the extras, or null when there are none.
		/// </summary>
		public Bundle Extras
		{
			get { return _extras == null ? null : new Bundle(_extras); }
		}

		public bool HasExtra(string name)
		{
			return _extras != null && _extras.ContainsKey(name);
		}

		private Intent Put(string name, object value)
		{
			if (_extras == null)
			{
				_extras = new Bundle();
			}
			_extras.Put(name, value);
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, string[] value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, Java.Lang.Object value)
		{
			return Put(name, value);
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetData(Android.Net.Uri data)
		{
			// Unlike Android, where setData clears any type set before, this stub keeps the type
			// as it was.
			Data = data;
			return this;
		}

		public Intent SetType(string type)
		{
			// Unlike Android, where setType clears any data set before, this stub keeps the data
			// as it was.
			Type = type;
			return this;
		}

		public Intent AddCategory(string category)
		{
			// The category is dropped in this stub, whereas Android adds it to the intent's
			// categories.
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			// The flags are dropped in this stub, whereas Android stores them on the intent.
			return this;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}

		public override string ToString()
		{
			return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "")
				+ (Component != null ? " cmp=" + Component.FullName : "") + " }";
		}
	}
}
