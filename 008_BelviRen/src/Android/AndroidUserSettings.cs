/*
 * Stores string settings in the private "UserSettings" shared preferences, reusing one editor made
 * at construction for every write.
 */
using Android.App;

namespace BelviRen.Android
{
  public class AndroidUserSettings : IUserSettings
  {
    readonly global::Android.Content.ISharedPreferences _preferences;
    readonly global::Android.Content.ISharedPreferencesEditor _editor;

    public AndroidUserSettings( Activity activity )
    {
      _preferences = activity.GetSharedPreferences( "UserSettings", global::Android.Content.FileCreationMode.Private );
      _editor = _preferences.Edit();
    }

    public void Put( string key, string value )
    {
      _editor.PutString( key, value );
      // Commit writes synchronously, so a value is saved before Put returns; Get returns null for
      // a key never put.
      _editor.Commit();
    }

    public string Get( string key )
    {
      return _preferences.GetString( key, null );
    }
  }
}
