/*
 * Key-value store of user settings with string keys and string values.
 */
namespace BelviRen
{
	public interface IUserSettings
	{
		void Put(string key, string value);
		string Get(string key);
	}
}
