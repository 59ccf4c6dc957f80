// Stands in for android.content.Context and ContextWrapper of Xamarin's Mono.Android. Every context
// of this process shares one set of system services, preferences, resources and one package.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content
{
	[Register("android/content/Context")]
	public abstract class Context : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string InputMethodService = "input_method";
		public const string NotificationService = "notification";
		public const string SensorService = "sensor";
		public const string TelephonyService = "phone";

		private static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>();
		private static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();
		private static readonly Resources AppResources = new Resources();
		private static readonly ContentResolver AppContentResolver = new ContentResolver();

		public virtual Context ApplicationContext
		{
			get { return Android.App.Application.Context; }
		}

		public virtual PackageManager PackageManager
		{
			get { return PackageManager.Instance; }
		}

		public virtual string PackageName
		{
			get { return PackageManager.Instance.PackageName; }
		}

		public virtual Resources Resources
		{
			get { return AppResources; }
		}

		public virtual ContentResolver ContentResolver
		{
			get { return AppContentResolver; }
		}

		/// <summary>
		/// The one manager of the named service; null for a service that this device has not.
		/// </summary>
		public virtual Java.Lang.Object GetSystemService(string name)
		{
			lock (Services)
			{
				Java.Lang.Object service;
				if (!Services.TryGetValue(name, out service))
				{
					service = CreateService(name);
					Services[name] = service;
				}
				return service;
			}
		}

		private Java.Lang.Object CreateService(string name)
		{
			switch (name)
			{
				case AlarmService:
					return new Android.App.AlarmManager();
				case AudioService:
					return new Android.Media.AudioManager();
				case InputMethodService:
					return new Android.Views.InputMethods.InputMethodManager();
				case NotificationService:
					return new Android.App.NotificationManager();
				case SensorService:
					return new Android.Hardware.SensorManager();
				case TelephonyService:
					return new Android.Telephony.TelephonyManager();
				default:
					return null;
			}
		}

		/// <summary>
		/// The preferences file of that name, shared by every context of the process.
		/// </summary>
		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			lock (Preferences)
			{
				SharedPreferences preferences;
				if (!Preferences.TryGetValue(name, out preferences))
				{
					preferences = new SharedPreferences();
					Preferences[name] = preferences;
				}
				return preferences;
			}
		}

		/// <summary>
		/// The apps installed beside this one, as the system (the host) knows them: true when one of
		/// them took the intent.
		/// </summary>
		internal static Predicate<Intent> InstalledApps;

		/// <summary>
		/// An intent that no app installed beside this one takes is logged and refused as Android
		/// refuses it.
		/// </summary>
		public virtual void StartActivity(Intent intent)
		{
			if (InstalledApps != null && InstalledApps(intent))
			{
				return;
			}
			Console.Error.WriteLine("Android: no activity found to handle " + intent);
			throw new ActivityNotFoundException("No Activity found to handle " + intent);
		}
	}

	[Register("android/content/ContextWrapper")]
	public class ContextWrapper : Context
	{
		private readonly Context _base;

		public ContextWrapper(Context @base)
		{
			_base = @base;
		}

		/// <summary>
		/// The context this one wraps; a context made with none is its own base.
		/// </summary>
		public Context BaseContext
		{
			get { return _base ?? this; }
		}
	}

	public enum FileCreationMode
	{
		Private = 0
	}

	[Register("android/content/ActivityNotFoundException")]
	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string name)
			: base(name)
		{
		}
	}

	[Register("android/content/ContentResolver")]
	public sealed class ContentResolver : Java.Lang.Object
	{
	}

	[Register("android/content/DialogInterface")]
	public interface IDialogInterface : IJavaObject
	{
	}

	[Register("android/content/DialogInterface$OnClickListener")]
	public interface IDialogInterfaceOnClickListener : IJavaObject
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}
}
