/*
 * Returns the named section, adding it through AddSection first when the store reports it missing.
 */
using BelviRen.Social.Settings;

namespace BelviRen.Social.Utils
{
	public static class SettingsExtensions
	{
		public static ISettingsSection GetOrAddSection(this ISettingsStore store, string sectionName)
		{
			if (!store.SectionExists(sectionName))
			{
				return store.AddSection(sectionName);
			}

			return store.GetSection(sectionName);
		}
	}
}
