/*
 * String key-value store for user settings.
 */
namespace BelviRen {
	public interface IUserSettings {
		void Put(string key, string value);
		string Get(string key);
	}
}
