/*
 * Stores string settings in a private SharedPreferences file named "UserSettings", reusing one
 * editor opened at construction. Put commits each value immediately, and Get returns null for a
 * key that was never stored.
 */
using Android.App;
using Android.Content;

namespace BelviRen.Android.Common
{
	public class AndroidUserSettings : IUserSettings
	{
		private ISharedPreferences _preferences;
		private ISharedPreferencesEditor _editor;


		public AndroidUserSettings(Activity activity)
		{
			_preferences = activity.GetSharedPreferences ("UserSettings", FileCreationMode.Private);
			_editor = _preferences.Edit ();
		}

		public void Put (string key, string value)
		{
			_editor.PutString (key, value);
			_editor.Commit ();
		}

		public string Get (string key)
		{
			return _preferences.GetString (key, null);
		}
	}
}
