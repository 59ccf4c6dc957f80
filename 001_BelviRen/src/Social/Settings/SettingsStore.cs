/*
 * Maps each settings section to a file of the same name in one directory, and passes a single file
 * system lock to every section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Social.FileSystem;

namespace BelviRen.Social.Settings
{
	public class SettingsStore : ISettingsStore
	{
		private readonly IDirectory _directory;

		private readonly IFileSystemLock _fileSystemLock;

		public SettingsStore(IDirectory directory, IFileSystemLock fileSystemLock)
		{
			_directory = directory;
			_fileSystemLock = fileSystemLock;
		}

		/// <summary>
		/// Constructing the section creates its file if missing, so this also adds the section.
		/// </summary>
		public ISettingsSection GetSection(string name)
		{
			return new SettingsSection(_directory.GetFile(name), _fileSystemLock);
		}

		public IEnumerable<ISettingsSection> GetSections()
		{
			// The result is lazy: every enumeration builds new section objects for the files
			// present at that time.
			return _directory.GetFiles().Select(f => new SettingsSection(f, _fileSystemLock));
		}

		public bool SectionExists(string name)
		{
			return _directory.GetFile(name).Exists;
		}

		public ISettingsSection AddSection(string name)
		{
			if (SectionExists(name))
				throw new InvalidOperationException("Attempt to create existing section");

			var file = _directory.GetFile(name);
			if (!_directory.Exists)
			{
				_directory.Create();
			}
			
			return new SettingsSection(file, _fileSystemLock);
		}

		public void RemoveSection(string name)
		{
			if(!SectionExists(name))
				throw new InvalidOperationException("Attempt to remove non-existing section");

			_directory.GetFile(name).Delete();
		}

		/// <summary>
		/// Deletes everything recursively, then recreates the directory, so it exists afterward
		/// even if it did not before.
		/// </summary>
		public void Clear()
		{
			if (_directory.Exists)
			{
				_directory.Delete(true);
			}

			_directory.Create();
		}
	}
}
