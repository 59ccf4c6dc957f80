/*
 * Persists one boolean, stored under "NeedTrack" in the main settings section "Installation", that
 * tells whether the installation still needs tracking.
 */
using BelviRen.Social.Services;
using BelviRen.Social.Settings;
using BelviRen.Utils;

namespace BelviRen.Social.Operations
{
	public class InstallationTrackingSettings
	{
		private const string SettingsKey = "Installation";
		private const string ValueKey = "NeedTrack";

		private readonly ISettingsSection _settingsSection;

		public InstallationTrackingSettings(ISettingsManager settingsManager)
		{
			_settingsSection = settingsManager.GetMainSection(SettingsKey);
		}

		public bool NeedTrackInstallation
		{
			// A missing key reads as true, so tracking counts as needed until the flag is first
			// written.
			get { return GetSetting(ValueKey, defaultValue: true); }
			set { _settingsSection.Set(ValueKey, value); }
		}

		private bool GetSetting(string settingKey, bool defaultValue)
		{
			// KeyExists is checked first, so an absent entry yields the default instead of calling
			// Get.
			return _settingsSection.KeyExists(settingKey) ? _settingsSection.Get<bool>(settingKey) : defaultValue;
		}
	}
}
