/*
 * Manages named settings sections: it gets, enumerates, checks, adds and removes them. It also has
 * a separate RemoveSectionSafe and a Clear call.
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

		void RemoveSectionSafe(string name);

        void Clear();
    }
}
