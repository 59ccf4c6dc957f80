namespace Pulse.Zip
{
	/// <summary>
	/// One entry of a zip archive's central directory.
	/// </summary>
	public class ZipArchiveEntry
	{
		public string FullName;
		public CompressionMethod CompressionMethod;
		public long CompressedSize;
		public long Size;
		public uint Crc32;
		public long LocalHeaderOffset;
		internal HostSystem HostSystem;

		/// <summary>
		/// Directory entries are the names that end with a slash.
		/// </summary>
		public bool IsDirectory
		{
			get { return FullName.EndsWith("/"); }
		}
	}
}
