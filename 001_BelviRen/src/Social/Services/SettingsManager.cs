/*
 * Builds settings stores and sections under the $SETTINGS directory, which the local file system
 * resolves. Each SettingsStore it creates gets the same shared file system lock.
 */
namespace BelviRen.Social.Services
{
    using System.IO;

    using FileSystem;

    using Settings;

    using Utils;

    public class SettingsManager : ISettingsManager
    {
        private readonly ILocalFileSystem _localFileSystem;
        private readonly IFileSystemLock _fileSystemLock;

        public SettingsManager(ILocalFileSystem localFileSystem, IFileSystemLock fileSystemLock)
        {
            _localFileSystem = localFileSystem;
            _fileSystemLock = fileSystemLock;
        }

        /// <summary>
        /// Each named store lives in its own subdirectory of $SETTINGS, and every call creates a
        /// new SettingsStore object.
        /// </summary>
        public ISettingsStore GetSettingsStore(string name)
        {
            var settingsDirectory = _localFileSystem.GetDirectory("$SETTINGS");
            var directory = settingsDirectory.GetDirectory(name);
            return new SettingsStore(directory, _fileSystemLock);
        }

        /// <summary>
        /// Main sections belong to a store rooted at $SETTINGS itself, not at a named subdirectory.
        /// </summary>
        public ISettingsSection GetMainSection(string name)
        {
            var settingsDirectory = _localFileSystem.GetDirectory("$SETTINGS");
            var rootStore = new SettingsStore(settingsDirectory, _fileSystemLock);
            return rootStore.GetOrAddSection(name);
        }

        public void DeleteMainSection(string name)
        {
            // Path.Combine runs before variable substitution, so "$SETTINGS" is the first segment
            // of the combined string and GetFile expands it afterwards.
            var file = _localFileSystem.GetFile(Path.Combine("$SETTINGS", name));
            file.Delete();
        }
    }
}
