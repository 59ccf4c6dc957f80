// Stands in for the android.os types of Xamarin's Mono.Android that the project calls: Bundle, Build,
// SystemClock and IBinder. The device described by Build is this stand-in itself.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
	/// <summary>
	/// A map of string keys to values; what is put in is read back.
	/// </summary>
	[Register("android/os/Bundle")]
	public sealed class Bundle : Java.Lang.Object
	{
		private readonly Dictionary<string, object> _values;

		public Bundle()
		{
			_values = new Dictionary<string, object>();
		}

		public Bundle(Bundle b)
		{
			_values = new Dictionary<string, object>(b._values);
		}

		public bool ContainsKey(string key)
		{
			return _values.ContainsKey(key);
		}

		internal void Put(string key, object value)
		{
			_values[key] = value;
		}

		/// <summary>
		/// The value as a Java object (a string comes back as java.lang.String); null when absent.
		/// </summary>
		public Java.Lang.Object Get(string key)
		{
			object value;
			if (!_values.TryGetValue(key, out value) || value == null)
			{
				return null;
			}
			return value as Java.Lang.Object ?? new Java.Lang.String(value.ToString());
		}

		/// <summary>
		/// Null when the key is absent or holds no string, as on Android.
		/// </summary>
		public string GetString(string key)
		{
			object value;
			return _values.TryGetValue(key, out value) ? value as string : null;
		}
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21
	}

	public static class Build
	{
		public static string Manufacturer
		{
			get { return "unknown"; }
		}

		public static string Model
		{
			get { return "Android stand-in"; }
		}

		public static string Serial
		{
			get { return "unknown"; }
		}

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt
			{
				get { return BuildVersionCodes.Lollipop; }
			}

			public static string Release
			{
				get { return "5.0"; }
			}
		}
	}

	public static class SystemClock
	{
		/// <summary>
		/// Milliseconds since the system booted; here, since this machine booted.
		/// </summary>
		public static long ElapsedRealtime()
		{
			return Environment.TickCount64;
		}
	}

	public interface IBinder : IJavaObject
	{
	}

	[Register("android/os/Binder")]
	public class Binder : Java.Lang.Object, IBinder
	{
	}
}
