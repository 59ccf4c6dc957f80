using System;
using System.IO;
using System.Runtime.InteropServices;
using Pulse.Internal.NativeBindings.ZLib;

namespace Pulse.Resource.Package
{
	/// <summary>
	/// The head of a package file: a FileHeader whose FourCC is SV3a, a SectionHeader, then
	/// SectionsSize bytes of sections (zlib data when Flags has ZlibCompressed). The raw resources
	/// follow at BaseDataOffset.
	/// </summary>
	public class PackageFile
	{
		/// <summary>
		/// The sections, uncompressed and pinned, since SectionFetcher keeps pointers into them.
		/// </summary>
		public readonly byte[] Buffer;

		public readonly long BaseDataOffset;

		public readonly uint SectionsCount;

		/// <summary>
		/// Fixed integer constant held alongside the package header fields.
		/// </summary>
		public const int SV3a = 1630754387;

		/// <summary>
		/// Throws InvalidDataException when the stream does not start with a package header.
		/// </summary>
		public PackageFile(Stream stream)
		{
			var fileHeader = Read<FileHeader>(stream);
			if (fileHeader.FourCC != SV3a)
				throw new InvalidDataException("Not a package");
			var header = Read<SectionHeader>(stream);
			var sections = GC.AllocateUninitializedArray<byte>((int)header.SectionsSize, true);
			stream.ReadExactly(sections);
			BaseDataOffset = stream.Position;
			SectionsCount = header.SectionsCount;
			Buffer = (header.Flags & SectionHeader.ZlibCompressed) != 0 ? Inflate(sections, header.UncompressedSize) : sections;
		}

		private static T Read<T>(Stream stream) where T : struct
		{
			var bytes = new byte[Marshal.SizeOf(typeof(T))];
			stream.ReadExactly(bytes);
			return MemoryMarshal.Read<T>(bytes);
		}

		private static unsafe byte[] Inflate(byte[] input, uint size)
		{
			var output = GC.AllocateUninitializedArray<byte>((int)size, true);
			var zlib = new ZLib();
			zlib.InflateInit(15);
			ReturnCode code;
			fixed (byte* source = input)
			fixed (byte* target = output)
			{
				zlib.InBuffer = (IntPtr)source;
				zlib.InAvailableBytes = input.Length;
				zlib.OutBuffer = (IntPtr)target;
				zlib.OutAvailableBytes = output.Length;
				code = zlib.Inflate(FlushType.Finish);
			}
			zlib.InflateEnd();
			if (code != ReturnCode.StreamEnd)
				throw new InvalidDataException(ZLib.GetErrorMessage(code));
			return output;
		}
	}
}
