/*
 * Parses a zip archive's central directory from a seekable stream. It scans backwards for the end
 * record and takes the entry count and directory offset from it. It then walks one fixed-layout
 * record per entry. GetDataOffset reads an entry's local header later to find where the encoded
 * data starts. Both methods move the shared stream's position, so calls on one stream must not
 * overlap.
 */
using System;
using System.IO;
using System.Text;

namespace Pulse.Zip
{
	/// <summary>
	/// Reads a plain (not zip64) archive through its end of central directory record.
	/// </summary>
	internal class ZipReader : AbstractZipReader
	{
		const uint EndOfCentralDirectorySignature = 0x06054b50;
		const uint CentralDirectorySignature = 0x02014b50;
		const uint LocalHeaderSignature = 0x04034b50;
		const int EndOfCentralDirectorySize = 22;

		readonly BinaryReader _reader;

		public ZipReader(Stream input) : base(input)
		{
			// The true flag leaves the input open if this reader is ever disposed.
			_reader = new BinaryReader(input, Encoding.UTF8, true);
		}

		public override ZipArchiveEntry[] ReadEntries()
		{
			var end = FindEndOfCentralDirectory();
			// Offset 10 of the end record holds the total entry count; the four bytes after it,
			// the directory size, are skipped.
			Input.Seek(end + 10, SeekOrigin.Begin);
			int count = _reader.ReadUInt16();
			_reader.ReadUInt32();
			long directoryOffset = _reader.ReadUInt32();

			var entries = new ZipArchiveEntry[count];
			Input.Seek(directoryOffset, SeekOrigin.Begin);
			for (int i = 0; i < count; i++)
			{
				if (_reader.ReadUInt32() != CentralDirectorySignature)
					throw new InvalidDataException("Bad zip central directory");
				var entry = new ZipArchiveEntry();
				// The high byte of the version-made-by field names the host system.
				entry.HostSystem = (HostSystem)(_reader.ReadUInt16() >> 8);
				_reader.ReadUInt16();
				var flags = _reader.ReadUInt16();
				entry.CompressionMethod = (CompressionMethod)_reader.ReadUInt16();
				_reader.ReadUInt32();
				entry.Crc32 = _reader.ReadUInt32();
				entry.CompressedSize = _reader.ReadUInt32();
				entry.Size = _reader.ReadUInt32();
				int nameLength = _reader.ReadUInt16();
				int extraLength = _reader.ReadUInt16();
				int commentLength = _reader.ReadUInt16();
				// Skips disk number start, internal attributes and external attributes, 2 + 2 + 4
				// bytes.
				_reader.ReadBytes(8);
				entry.LocalHeaderOffset = _reader.ReadUInt32();
				var name = _reader.ReadBytes(nameLength);
				// Bit 11 marks UTF-8 names; the others are taken as code page 437, whose first
				// half is ASCII.
				entry.FullName = (flags & 0x800) != 0 ? Encoding.UTF8.GetString(name) : Encoding.ASCII.GetString(name);
				// Skips the extra field and comment so the stream lands on the next record.
				Input.Seek(extraLength + commentLength, SeekOrigin.Current);
				entries[i] = entry;
			}
			return entries;
		}

		public override long GetDataOffset(ZipArchiveEntry entry)
		{
			Input.Seek(entry.LocalHeaderOffset, SeekOrigin.Begin);
			if (_reader.ReadUInt32() != LocalHeaderSignature)
				throw new InvalidDataException("Bad zip local header");
			// Offset 26 of the local header holds its own name and extra lengths, which need not
			// match the central directory's, so they are read again here.
			Input.Seek(entry.LocalHeaderOffset + 26, SeekOrigin.Begin);
			int nameLength = _reader.ReadUInt16();
			int extraLength = _reader.ReadUInt16();
			// A local header at 100 with an 8-byte name and no extra field gives data at 100 + 30
			// + 8 = 138.
			return entry.LocalHeaderOffset + 30 + nameLength + extraLength;
		}

		/// <summary>
		/// The record sits at the end, after a comment of at most 65535 bytes.
		/// </summary>
		long FindEndOfCentralDirectory()
		{
			// For a 1000-byte stream, last is 978 and first is 0. A stream shorter than 22 bytes
			// makes last negative, so the loop never runs and the method throws.
			long last = Input.Length - EndOfCentralDirectorySize;
			long first = Math.Max(0, last - 0xffff);
			for (long position = last; position >= first; position--)
			{
				Input.Seek(position, SeekOrigin.Begin);
				if (_reader.ReadUInt32() == EndOfCentralDirectorySignature)
					return position;
			}
			throw new InvalidDataException("Not a zip archive");
		}
	}
}
