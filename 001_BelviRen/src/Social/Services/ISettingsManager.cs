/*
 * Looks up settings stores and main sections by name, and deletes main sections by name.
 */
using BelviRen.Social.Settings;

namespace BelviRen.Social.Services
{
    public interface ISettingsManager
    {
        ISettingsStore GetSettingsStore(string name);

        ISettingsSection GetMainSection(string name);

        void DeleteMainSection(string name);
    }
}
