using System.Collections.Generic;
using System.IO;
using Pulse.Zip;

namespace Pulse.Storage
{
	/// <summary>
	/// The files of a zip archive under one folder of it (RootDirectory, "" for the whole archive),
	/// with '/' between path parts. The storage made on an archive disposes it; its sub-storages
	/// share it.
	/// </summary>
	public class ZipStorage : IFileStorage
	{
		private readonly ZipArchive _archive;
		private readonly bool _ownsArchive;

		public ZipStorage(ZipArchive archive, string rootDirectory)
			: this(archive, rootDirectory, true)
		{
		}

		private ZipStorage(ZipArchive archive, string rootDirectory, bool ownsArchive)
		{
			_archive = archive;
			_ownsArchive = ownsArchive;
			RootDirectory = rootDirectory;
		}

		public string RootDirectory { get; set; }

		/// <summary>
		/// Null when the archive has no such file.
		/// </summary>
		public Stream OpenStream(string name)
		{
			return _archive.OpenStream(CombinePath(RootDirectory, name));
		}

		public bool StreamExists(string name)
		{
			using (var stream = OpenStream(name))
			{
				return stream != null;
			}
		}

		public string GetDirectoryName(string path)
		{
			var slash = path.Replace('\\', '/').LastIndexOf('/');
			return slash < 0 ? string.Empty : path.Substring(0, slash);
		}

		public string GetFileName(string path)
		{
			return path.Substring(path.Replace('\\', '/').LastIndexOf('/') + 1);
		}

		public string CombinePath(string path1, string path2)
		{
			if (string.IsNullOrEmpty(path1))
			{
				return path2;
			}
			return path1.Replace('\\', '/').TrimEnd('/') + "/" + path2;
		}

		/// <summary>
		/// The folders and files right under the root, by their names; a folder shows only
		/// through the files in it when the archive has no entry of its own for it.
		/// </summary>
		public StorageEntry[] GetEntries()
		{
			var prefix = string.IsNullOrEmpty(RootDirectory) ? string.Empty : RootDirectory.Replace('\\', '/').TrimEnd('/') + "/";
			var names = new HashSet<string>();
			var entries = new List<StorageEntry>();
			foreach (var entry in _archive.Entries)
			{
				if (!entry.FullName.StartsWith(prefix) || entry.FullName.Length == prefix.Length)
				{
					continue;
				}
				var rest = entry.FullName.Substring(prefix.Length);
				var slash = rest.IndexOf('/');
				var name = slash < 0 ? rest : rest.Substring(0, slash);
				if (names.Add(name))
				{
					entries.Add(new StorageEntry(name, slash < 0 ? StorageEntry.EntryType.File : StorageEntry.EntryType.Directory));
				}
			}
			return entries.ToArray();
		}

		public IFileStorage CreateSubStorage(string directory)
		{
			return new ZipStorage(_archive, CombinePath(RootDirectory, directory), false);
		}

		public void Dispose()
		{
			if (_ownsArchive && _archive != null)
			{
				_archive.Dispose();
			}
		}
	}
}
