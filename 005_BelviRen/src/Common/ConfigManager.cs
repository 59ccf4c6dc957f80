/*
 * Builds a ConfigFilesStore for a named subdirectory of the local settings directory and passes on
 * the shared lock and crypto manager.
 */
namespace BelviRen.Common
{
	using Portable;
	using BelviRen.Social.FileSystem;
	using BelviRen.Social.Services;

	public class ConfigManager
	{

		private readonly ILocalFileSystem _localFileSystem;
		private readonly IFileSystemLock _fileSystemLock;
		private ICryptoManager _cryptoManager;

		public ConfigManager(ILocalFileSystem localFileSystem, IFileSystemLock fileSystemLock, ICryptoManager cryptoManager)
		{
			_cryptoManager = cryptoManager;
			_localFileSystem = localFileSystem;
			_fileSystemLock = fileSystemLock;
		}

		public ConfigFilesStore GetConfigFileStore(string name)
		{
			// Resolves the "$SETTINGS" directory first and then its named child, for example
			// "Configs" for ConfigStore.
			var settingsDirectory = _localFileSystem.GetDirectory("$SETTINGS");
			var directory = settingsDirectory.GetDirectory(name);
			return new ConfigFilesStore(directory, _fileSystemLock, _cryptoManager);
		}
	}
}
