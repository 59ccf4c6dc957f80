/*
 * Manages named settings sections: get one, enumerate all, check existence, add, remove one, or
 * clear everything.
 */
using System.Collections.Generic;

namespace BelviRen.Social.Settings
{
    public interface ISettingsStore
    {
        ISettingsSection GetSection(string name);

        IEnumerable<ISettingsSection> GetSections();

        bool SectionExists(string name);

        ISettingsSection AddSection(string name);

        void RemoveSection(string name);

        void Clear();
    }
}
