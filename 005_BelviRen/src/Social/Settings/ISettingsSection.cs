/*
 * A named key-value store that also hands out an ISectionEditor.
 */
namespace BelviRen.Social.Settings
{
    public interface ISettingsSection : IKeyValueStore
    {
        string Name { get; }
        
        ISectionEditor GetEditor();
    }
}
