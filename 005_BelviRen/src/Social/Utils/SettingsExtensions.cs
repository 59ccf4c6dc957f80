/*
 * Convenience helpers over settings stores, sections and editors that return a default value
 * instead of throwing.
 */
using BelviRen.Social.Settings;

namespace BelviRen.Social.Utils
{
	public static class SettingsExtensions
    {
        public static ISettingsSection GetOrAddSection(this ISettingsStore store, string sectionName)
        {
            return !store.SectionExists(sectionName) ? store.AddSection(sectionName) : store.GetSection(sectionName);
        }

        /// <summary>
        /// A missing key returns def. A value that fails to read or convert is deleted from the
        /// section, with any error from that deletion ignored, and def is returned.
        /// </summary>
        public static T GetSafe<T>(this ISettingsSection section, string key, T def)
        {
            try
            {
                return section.KeyExists(key) ? section.Get<T>(key) : def;
            }
            catch (System.Exception)
            {
                try
                {
                    section.DeleteKey(key);
                }
                catch (System.Exception)
                {
                }
            }

            return def;
        }

        public static string GetSafe(this ISettingsSection section, string key, string def = "")
        {
            return GetSafe<string>(section, key, def);
        }

        /// <summary>
        /// Any failure, including a missing key or a bad conversion, returns def. Unlike the
        /// section version, this one deletes nothing.
        /// </summary>
        public static T GetSafe<T>(this ISectionEditor self, string key, T def)
        {
            try
            {
                return self.Get<T>(key);
            }
            catch
            {
                return def;
            }
        }

        public static string GetSafe(this ISectionEditor section, string key, string def = "")
        {
            return GetSafe<string>(section, key, def);
        }
    }
}
