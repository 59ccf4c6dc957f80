using System;

namespace BelviRen.Social.Settings
{
    /// <summary>
    /// Edits a settings section in memory; the changes are written when the editor is disposed.
    /// </summary>
    public interface ISectionEditor : IKeyValueStore, IDisposable
    {
    }
}
