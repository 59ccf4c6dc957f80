/*
 * Extends a key-value store with a name and an editor accessor.
 */
namespace BelviRen.Social.Settings
{
    public interface ISettingsSection : IKeyValueStore
    {
        string Name { get; }

        ISectionEditor GetEditor();
    }
}
