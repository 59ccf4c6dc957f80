/*
 * Opens settings storage under the folder that "$SETTINGS" resolves to. GetSettingsStore gives a
 * separate store per subfolder, GetMainSection opens a section in the settings root, and
 * DeleteMainSection deletes a file of that name there. Every store shares the one file-system
 * lock.
 */
using System.IO;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;

namespace BelviRen.Social.Services
{
    public class SettingsManager : ISettingsManager
    {
        private readonly ILocalFileSystem _localFileSystem;
        private readonly IFileSystemLock _fileSystemLock;


        public SettingsManager(ILocalFileSystem localFileSystem, IFileSystemLock fileSystemLock)
        {
            _localFileSystem = localFileSystem;
            _fileSystemLock = fileSystemLock;
        }

        public ISettingsStore GetSettingsStore(string name)
        {
            var settingsDirectory = _localFileSystem.GetDirectory("$SETTINGS");
            var subSettingsDirectory = settingsDirectory.GetDirectory(name);
            return new SettingsStore(subSettingsDirectory, _fileSystemLock);
        }

        public ISettingsSection GetMainSection(string name)
        {
            var settingsDirectory = _localFileSystem.GetDirectory("$SETTINGS");
            var settingsStore = new SettingsStore(settingsDirectory, _fileSystemLock);
            return settingsStore.GetOrAddSection(name);
        }

        public void DeleteMainSection(string name)
        {
            // The variable is kept as the first path segment, so LocalFileSystem.SubstituteVars
            // turns "$SETTINGS" plus the separator plus name into a path under the root's Settings
            // folder.
            var settignsSectioinFile = _localFileSystem.GetFile(Path.Combine("$SETTINGS", name));
            settignsSectioinFile.Delete();
        }
    }
}
