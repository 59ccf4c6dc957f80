// Stands in for android.content.SharedPreferences of Xamarin's Mono.Android: a named map of values
// kept for the life of the process. An editor's changes reach it on Commit or Apply.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
	public interface ISharedPreferences : IJavaObject
	{
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		string GetString(string key, string defValue);
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
		void Apply();
	}

	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		private T Get<T>(string key, T defValue)
		{
			lock (_values)
			{
				object value;
				// A key holding a value of another type gives defValue in this stub, whereas
				// Android throws ClassCastException.
				return _values.TryGetValue(key, out value) && value is T ? (T)value : defValue;
			}
		}

		public bool GetBoolean(string key, bool defValue)
		{
			return Get(key, defValue);
		}

		public string GetString(string key, string defValue)
		{
			return Get(key, defValue);
		}

		private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			private readonly SharedPreferences _preferences;
			private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

			public Editor(SharedPreferences preferences)
			{
				_preferences = preferences;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value)
			{
				_changes[key] = value;
				return this;
			}

			/// <summary>
			/// A null value removes the key, as on Android.
			/// </summary>
			public ISharedPreferencesEditor PutString(string key, string value)
			{
				_changes[key] = value;
				return this;
			}

			public bool Commit()
			{
				lock (_preferences._values)
				{
					foreach (var change in _changes)
					{
						if (change.Value == null)
						{
							_preferences._values.Remove(change.Key);
						}
						else
						{
							_preferences._values[change.Key] = change.Value;
						}
					}
				}
				_changes.Clear();
				return true;
			}

			public void Apply()
			{
				Commit();
			}
		}
	}
}
