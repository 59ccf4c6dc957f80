/*
 * Stores each game config as one file, named by its config key, in a "Configs" folder under the
 * local "$SETTINGS" directory. ConfigManager picks the folder, ConfigFilesStore maps names to
 * files in it, and ConfigFile makes sure a file exists. ConfigEditor reads a file, holds its
 * file-system lock while open and writes it back on Dispose. Contents pass through
 * ICryptoManager.EncryptDecrypt with one fixed key in both directions, so Data is read and written
 * as plain text while the file holds the transformed text; ConfigStore ties these together behind
 * IConfigStore.
 */
using System.Collections.Generic;
using System.Linq;
using BelviRen.Common.Portable;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Utils;

namespace BelviRen.Common
{
    public class ConfigFile
    {
        private readonly IFile _file;
        private readonly IFileSystemLock _fileSystemLock;
        private ICryptoManager _cryptoManager;

        public ConfigFile(IFile file, IFileSystemLock fileSystemLock, ICryptoManager cryptoManager)
        {
            // Creating the file under the lock means that merely constructing a ConfigFile, as
            // GetFileConfig does, leaves an empty file behind for a missing name.
            using (fileSystemLock.Lock(file))
            {
                if (!file.Exists)
                {
                    file.CreateEmpty();
                }
            }

            _cryptoManager = cryptoManager;
            _file = file;
            _fileSystemLock = fileSystemLock;
        }

        public string Name
        {
            get { return _file.Name; }
        }

        public ConfigEditor GetEditor()
        {
            return new ConfigEditor(_file, _fileSystemLock, _cryptoManager);
        }
    }


    public class ConfigFilesStore
    {
        private readonly IDirectory _directory;
        private readonly IFileSystemLock _fileSystemLock;
        private ICryptoManager _cryptoManager;

        public ConfigFilesStore(IDirectory directory, IFileSystemLock fileSystemLock, ICryptoManager cryptoManager)
        {
            _directory = directory;
            _fileSystemLock = fileSystemLock;
            _cryptoManager = cryptoManager;
        }

        public ConfigFile GetFileConfig(string name)
        {
            return new ConfigFile(_directory.GetFile(name), _fileSystemLock, _cryptoManager);
        }

        public IEnumerable<ConfigFile> GetConfigFiles()
        {
            // The Select is lazy: each enumeration wraps the files anew, and each wrapper briefly
            // takes that file's lock in its constructor.
            return _directory.GetFiles().Select(f => new ConfigFile(f, _fileSystemLock, _cryptoManager));
        }

        public bool FileConfigExists(string name)
        {
            return _directory.GetFile(name).Exists;
        }
        
        public ConfigFile GetOrAddConfigFile(string fileName)
        {
            if (!FileConfigExists(fileName))
            {
                return AddConfigFile(fileName);
            }
            return GetFileConfig(fileName);
        }

        public ConfigFile AddConfigFile(string name)
        {
            if (FileConfigExists(name))
            {
                throw new System.InvalidOperationException("Attempt to create existing section");
            }

            IFile file = _directory.GetFile(name);
            // The directory has to exist before the ConfigFile constructor calls CreateEmpty on a
            // file inside it.
            if (!_directory.Exists)
            {
                _directory.Create();
            }
            return new ConfigFile(file, _fileSystemLock, _cryptoManager);
        }

        public void RemoveConfigFile(string name)
        {
            if (!FileConfigExists(name))
            {
                throw new System.InvalidOperationException("Attempt to remove non-existing section");
            }

            _directory.GetFile(name).Delete();
        }

        public void Clear()
        {
            if (_directory.Exists)
            {
                // Deleting recursively and then recreating leaves an empty store directory, even
                // when none existed before.
                _directory.Delete(recursive: true);
            }
            _directory.Create();
        }
    }

    public class ConfigEditor : System.IDisposable
    {
        private readonly IFile _file;
        private readonly System.IDisposable _lock;
        private string _data;
        private ICryptoManager _cryptoManager;

        public ConfigEditor(IFile file, IFileSystemLock fileSystemLock, ICryptoManager cryptoManager)
        {
            _file = file;
            // The lock is taken before the read and kept until Dispose, so reading, editing and
            // writing back form one locked span; callers must dispose the editor to release it.
            _lock = fileSystemLock.Lock(_file);
            _data = _file.ReadString();
            _cryptoManager = cryptoManager;
        }

        public string Data
        {
            get
            {
                // Reading and writing use the same call and key, so a round trip through Data
                // restores the text only if EncryptDecrypt undoes itself.
                string data = _cryptoManager.EncryptDecrypt(_data, "<CONFIG_CRYPTO_KEY>");
                return data;
            }
            set
            {
                string encryptedValue = _cryptoManager.EncryptDecrypt(value, "<CONFIG_CRYPTO_KEY>");
                _data = encryptedValue;
            }
        }

        public void Dispose()
        {
            // The buffered data is written back even when Data was only read, so Load and
            // ListConfigs rewrite each file with its unchanged contents.
            _file.WriteString(_data);
            _lock.Dispose();
        }
    }

    public class ConfigManager
    {
        private readonly Social.Services.ILocalFileSystem _localFileSystem;
        private readonly IFileSystemLock _fileSystemLock;
        private ICryptoManager _cryptoManager;

        public ConfigManager(Social.Services.ILocalFileSystem localFileSystem, IFileSystemLock fileSystemLock,
            ICryptoManager cryptoManager)
        {
            _cryptoManager = cryptoManager;
            _localFileSystem = localFileSystem;
            _fileSystemLock = fileSystemLock;
        }

        public ConfigFilesStore GetConfigFileStore(string name)
        {
            IDirectory settingsDir = _localFileSystem.GetDirectory("$SETTINGS");
            IDirectory storeDir = settingsDir.GetDirectory(name);
            return new ConfigFilesStore(storeDir, _fileSystemLock, _cryptoManager);
        }
    }

    public class ConfigStore : IConfigStore
    {
        private const string ConfigStoreName = "Configs";

        private readonly ConfigFilesStore _configFilesStore;

        public ConfigStore(ConfigManager configManager)
        {
            _configFilesStore = configManager.GetConfigFileStore(ConfigStoreName);
        }

        public bool ContainsConfig(string configKey)
        {
            return _configFilesStore.FileConfigExists(configKey);
        }

        public void Save(GameConfig config)
        {
            // GetOrAddConfigFile creates the file if the key is new; the value reaches disk only
            // when the editor is disposed at the end of the using block.
            var file = _configFilesStore.GetOrAddConfigFile(config.ConfigKey);
            using (var editor = file.GetEditor())
            {
                editor.Data = config.Config;
            }


        }

        public GameConfig Load(string configKey)
        {
            if (!ContainsConfig(configKey))
                return null;

            var file = _configFilesStore.GetFileConfig(configKey);
            using (var editor = file.GetEditor())
            {
                // Returning inside the using still runs Dispose after Data is read, so the lock is
                // released and the file rewritten before the caller gets the result.
                return new GameConfig() {ConfigKey = configKey, Config = editor.Data};
            }
        }

        public void Remove(string configKey)
        {
            // Missing keys are ignored here, unlike RemoveConfigFile, which throws for them.
            if (ContainsConfig(configKey))
            {
                _configFilesStore.RemoveConfigFile(configKey);
            }
        }

        public IEnumerable<GameConfig> ListConfigs()
        {
            foreach (var file in _configFilesStore.GetConfigFiles())
            {
                // Because yield sits inside the using, each file's lock stays held while the
                // caller handles that item and is released only when the enumeration moves on or
                // is disposed.
                using (var editor = file.GetEditor())
                {
                    var dto = new GameConfig();
                    dto.ConfigKey = file.Name;
                    dto.Config = editor.Data;

                    yield return dto;
                }
            }
        }
    }
}
