/*
 * Stores the user's preferences in one settings section from the settings manager: sound and music
 * volume, notifications and sharing. The two volumes are read once in the constructor and cached
 * in fields, so their getters never read storage. The two flags are read from the section again on
 * every get. Setting Notifications also registers or unregisters with the notifications service.
 */
using BelviRen.Notifications;
using BelviRen.Social.Settings;

namespace BelviRen.Social.Services {
    public class AppSettings : IAppSettings {
        public const string SettingsKey = "Settings";
        public const string NotificationsKey = "notifications";
        public const string SoundKey = "sound";
        public const string MusicKey = "music";
        public const string SharingKey = "sharing";

        private readonly INotificationsService _notificationsService;
        private readonly ISettingsSection _settingsSection;

        private float _soundVolume;
        private float _musicVolume;

        public AppSettings(ISettingsManager settingsManager, INotificationsService notificationsService)
        {
            _notificationsService = notificationsService;
            // The section must be fetched before the volume reads below, because GetSetting reads
            // through _settingsSection.
            _settingsSection = settingsManager.GetMainSection(SettingsKey);

            // A key that was never stored yields 1f, so a fresh install starts at full volume.
            _soundVolume = GetSetting(SoundKey, 1f);
            _musicVolume = GetSetting(MusicKey, 1f);
        }

        public void Init()
        {
        }

        public float SoundVolume
        {
            get {return _soundVolume;}
            set
            {
                // The cache and storage are updated together, so the getter stays correct without
                // reading the section again.
                _soundVolume = value;
                _settingsSection.Set(SoundKey, value);
            }
        }

        public float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                _settingsSection.Set(MusicKey, value);
            }
        }

        public bool Notifications
        {
            // Defaults to true when the key was never written.
            get { return GetSetting(NotificationsKey, true); }
            set
            {
                _settingsSection.Set(NotificationsKey, value);
                // The flag is written to storage before the service call, so the stored value
                // reflects the request even if Register or UnRegister throws.
                if (value)
                {
                    _notificationsService.Register();
                } else
                {
                    _notificationsService.UnRegister();
                }
            }
        }

        public bool Sharing
        {
            get { return GetSetting(SharingKey, true); }
            set{ _settingsSection.Set(SharingKey, value); }
        }

        private bool GetSetting(string settingKey, bool defaultValue)
        {
            // KeyExists guards the typed read, so an unwritten key returns the caller's default
            // instead of a read of a missing key.
            return _settingsSection.KeyExists(settingKey) ? _settingsSection.Get<bool>(settingKey) : defaultValue;
        }

        private float GetSetting(string settingKey, float defaultValue)
        {
            return _settingsSection.KeyExists(settingKey) ? _settingsSection.Get<float>(settingKey) : defaultValue;
        }
    }
}
