/*
 * Persists one flag in the "Installation" settings section that says whether the installation
 * still has to be tracked. TrackInstallationOperation reads the flag and clears it once tracking
 * has been done.
 */
using BelviRen.Social.Services;
using BelviRen.Social.Settings;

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
            // When the key has never been written this is true, so a fresh install is tracked.
            get { return GetSetting(ValueKey, true); }
            set { _settingsSection.Set(ValueKey, value); }
        }

        private bool GetSetting(string settingKey, bool defaultValue)
        {
            return _settingsSection.KeyExists(settingKey) ? _settingsSection.Get<bool>(settingKey) : defaultValue;
        }
    }
}
