/*
 * Keeps the user's app preferences in the "Settings" section of the settings manager. Sound
 * volume, music volume and vibration are read once in the constructor and cached, and each of
 * their setters updates both the cache and the section. Notifications and sharing are not cached
 * and are read from the section on every get. Switching notifications on or off also registers or
 * unregisters with the notifications service. Keys that were never written fall back to defaults:
 * full volume 1 for both volumes and true for every flag.
 */
using BelviRen.Notifications;
using BelviRen.Social.Settings;

namespace BelviRen.Social.Services
{
    public class AppSettings : IAppSettings
    {
        private readonly INotificationsService _notificationsService;
        
        public const string SettingsKey = "Settings";
        public const string NotificationsKey = "notifications";
        public const string SoundKey = "sound";
        public const string MusicKey = "music";
        public const string SharingKey = "sharing";
        public const string VibrationKey = "vibration";

        private readonly ISettingsSection _settingsSection;

        /// <summary>
        /// These cached copies are loaded in the constructor and kept equal to the stored values by
        /// the setters, so their getters never go to the section.
        /// </summary>
        private float _soundVolume;
        private float _musicVolume;
        private bool _vibration;

        public AppSettings(ISettingsManager settingsManager, INotificationsService notificationsService)
        {
            _notificationsService = notificationsService;
            _settingsSection = settingsManager.GetMainSection(SettingsKey);
            // The type of the default picks the overload: 1f selects the float GetSetting, while
            // true selects the bool one.
            _soundVolume = GetSetting(SoundKey, 1f);
            _musicVolume = GetSetting(MusicKey, 1f);
            _vibration = GetSetting(VibrationKey, true);
        }

        public void Init()
        {
        }


        public float SoundVolume
        {
            get { return _soundVolume; }
            set
            {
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
            get
            {
                // Not cached, so each read goes to the section and is on by default.
                return GetSetting(NotificationsKey, true);
            }
            set
            {
                // The value is stored before the service is called, so the preference is kept even
                // if Register or UnRegister throws.
                _settingsSection.Set(NotificationsKey, value);
                // There is no comparison with the old value, so setting the same value again calls
                // Register or UnRegister again.
                if (value)
                {
                    _notificationsService.Register();
                    
                }
                else
                {
                    _notificationsService.UnRegister();
                }
            }
        }

        public bool Sharing
        {
            get { return GetSetting(SharingKey, true); }
            set { _settingsSection.Set(SharingKey, value); }
        }

        public bool Vibration
        {
            get { return _vibration; }
            set { 
                _vibration = value;
                _settingsSection.Set(VibrationKey, value); }
        }

        /// <summary>
        /// The default applies only when the key is absent; a stored false comes back as false, not
        /// as the default.
        /// </summary>
        private bool GetSetting(string settingKey, bool defaultValue)
        {
            return _settingsSection.KeyExists(settingKey) ? _settingsSection.Get<bool>(settingKey) : defaultValue;
        }

        /// <summary>
        /// Same lookup as the bool overload but typed as float; with the 1f default, an unset
        /// volume reads as 1.
        /// </summary>
        private float GetSetting(string settingKey, float defaultValue)
        {
            return _settingsSection.KeyExists(settingKey) ? _settingsSection.Get<float>(settingKey) : defaultValue;
        }
    }
}
