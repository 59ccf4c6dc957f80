namespace Pulse.Storage
{
	/// <summary>
	/// One entry of a storage listing: its path and whether it is a file or a directory.
	/// </summary>
	public class StorageEntry
	{
		public enum EntryType
		{
			File,
			Directory
		}

		public readonly string Path;
		public readonly EntryType Entrytype;

		public StorageEntry(string path, EntryType entryType)
		{
			Path = path;
			Entrytype = entryType;
		}
	}
}
