/*
 * Four uint fields, 16 bytes, read straight from the stream by PackageFile right after the file
 * header.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct SectionHeader
	{
		/// <summary>
		/// PackageFile tests Flags against this bit and, when it is set, inflates the SectionsSize
		/// bytes it read into UncompressedSize bytes.
		/// </summary>
		public const uint ZlibCompressed = 1u;

		public readonly uint SectionsCount;

		public readonly uint SectionsSize;

		public readonly uint UncompressedSize;

		public readonly uint Flags;
	}
}
