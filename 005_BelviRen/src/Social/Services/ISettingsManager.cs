/*
 * Gets settings stores and main sections by name, and deletes main sections. KnownSettings holds
 * two fixed section names.
 */
using BelviRen.Social.Settings;

namespace BelviRen.Social.Services
{
    public interface ISettingsManager
    {
        ISettingsStore GetSettingsStore (string name);
        ISettingsSection GetMainSection(string name);
        void DeleteMainSection(string name);
    }

    public static class KnownSettings
    {
        public const string Downloads = "Downloads";

        public const string Authorization = "Authorization";
    }
}
