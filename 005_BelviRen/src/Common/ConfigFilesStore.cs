/*
 * Manages the config files in one directory, wrapping each file as a ConfigFile that shares the
 * store's lock and crypto manager. Add throws if the file already exists and Remove throws if it
 * is missing, while GetOrAdd picks between Add and Get.
 */
using System;

namespace BelviRen.Common
{
	using System.Collections.Generic;
	using System.Linq;
	using Portable;
	using BelviRen.Social.FileSystem;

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
			// Deferred: every enumeration builds new ConfigFile objects, and each one locks its
			// file in its constructor.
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
				throw new InvalidOperationException("Attempt to create existing section");
			}

			var file = _directory.GetFile(name);
			// Creates the directory here; the ConfigFile constructor then creates the empty file
			// inside it.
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
				throw new InvalidOperationException("Attempt to remove non-existing section");
			}

			_directory.GetFile(name).Delete();
		}

		public void Clear()
		{
			// Deletes recursively and then recreates the directory, so it exists and is empty
			// afterwards.
			if (_directory.Exists)
			{
				_directory.Delete(true);
			}

			_directory.Create();
		}
	}
}
