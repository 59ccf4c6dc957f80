/*
 * App settings with Init, float sound and music volumes, and three bool switches.
 */
namespace BelviRen.Social.Services
{
    public interface IAppSettings
    {
        void Init();

        float SoundVolume { get; set; }

        float MusicVolume { get; set; }

        bool Notifications { get; set; }

        bool Sharing { get; set; }

        bool Vibration { get; set; }
    }
}
