using System.IO;
using System.Linq;

namespace Pulse.Storage
{
	/// <summary>
	/// Files of a folder on disk, named relative to RootDirectory. It holds nothing open: the
	/// streams it gives out belong to their callers and outlive it.
	/// </summary>
	public class FileStorage : IFileStorage
	{
		public FileStorage(string rootDirectory)
		{
			RootDirectory = rootDirectory;
		}

		public string RootDirectory { get; set; }

		/// <summary>
		/// Null when there is no such file.
		/// </summary>
		public Stream OpenStream(string name)
		{
			var path = Path.Combine(RootDirectory, name);
			return File.Exists(path) ? File.OpenRead(path) : null;
		}

		public bool StreamExists(string name)
		{
			return File.Exists(Path.Combine(RootDirectory, name));
		}

		public string GetDirectoryName(string path)
		{
			return Path.GetDirectoryName(path);
		}

		public string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}

		public string CombinePath(string path1, string path2)
		{
			return Path.Combine(path1, path2);
		}

		/// <summary>
		/// The folders and files right under the root, by their full paths.
		/// </summary>
		public StorageEntry[] GetEntries()
		{
			return Directory.GetDirectories(RootDirectory).Select(d => new StorageEntry(d, StorageEntry.EntryType.Directory))
				.Concat(Directory.GetFiles(RootDirectory).Select(f => new StorageEntry(f, StorageEntry.EntryType.File)))
				.ToArray();
		}

		public IFileStorage CreateSubStorage(string directory)
		{
			return new FileStorage(Path.Combine(RootDirectory, directory));
		}

		public void Dispose()
		{
		}
	}
}
