using System.IO;

namespace Pulse.Zip
{
	/// <summary>
	/// Reads the list of entries of a zip archive and where each entry's data starts.
	/// </summary>
	public abstract class AbstractZipReader
	{
		protected readonly Stream Input;

		protected AbstractZipReader(Stream input)
		{
			Input = input;
		}

		public abstract ZipArchiveEntry[] ReadEntries();

		/// <summary>
		/// The offset in the archive of the entry's (still encoded) data.
		/// </summary>
		public abstract long GetDataOffset(ZipArchiveEntry entry);
	}
}
