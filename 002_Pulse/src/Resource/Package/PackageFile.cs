namespace Pulse.Resource.Package
{
	public class PackageFile
	{
		public readonly byte[] Buffer;

		public readonly long BaseDataOffset;

		public readonly uint SectionsCount;

		/// <summary>
		/// Fixed integer constant held alongside the package header fields.
		/// </summary>
		public const int SV3a = 1630754387;
	}
}
