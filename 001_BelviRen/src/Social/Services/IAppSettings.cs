/*
 * DeviceType distinguishes tablet and phone. IAppSettings holds sound and music volumes as floats,
 * notification and sharing toggles, and Init for setup.
 */
namespace BelviRen.Social.Services
{
    public enum DeviceType
    {
        Tablet,
        Phone
    }

    public interface IAppSettings
    {
        void Init();
        float SoundVolume { get; set;}
        float MusicVolume { get; set;}
        bool Notifications { get; set; }
        bool Sharing { get; set; } 
    }
}
