using System;
using System.Collections.Generic;
using System.IO;

namespace Pulse.Zip
{
	/// <summary>
	/// Read-only zip archive over a seekable stream. Entry streams read their part of the archive
	/// stream, so several can be open at once. Names are matched case-insensitively unless
	/// caseSensitive is set.
	/// </summary>
	public class ZipArchive : IDisposable
	{
		readonly Stream _stream;
		readonly bool _leaveOpen;
		readonly IZipStrategy _strategy;
		readonly AbstractZipReader _reader;
		readonly Dictionary<string, ZipArchiveEntry> _entries;

		/// <param name="stream">The archive; disposed with it unless leaveOpen is set.</param>
		public ZipArchive(Stream stream, bool caseSensitive, bool leaveOpen)
		{
			_stream = stream;
			_leaveOpen = leaveOpen;
			_strategy = ZipStrategy.Default;
			_entries = new Dictionary<string, ZipArchiveEntry>(caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			_reader = _strategy.GetZipReader(stream);
			var test = _strategy.GetEntryTest();
			lock (_stream)
			{
				foreach (var entry in _reader.ReadEntries())
				{
					if (test.CheckEntry(entry))
						_entries[entry.FullName] = entry;
				}
			}
		}

		/// <summary>
		/// The entries the archive holds, files and folders.
		/// </summary>
		public ICollection<ZipArchiveEntry> Entries
		{
			get { return _entries.Values; }
		}

		/// <summary>
		/// The decoded content of the entry, or null when the archive holds no such file.
		/// </summary>
		public Stream OpenStream(string name)
		{
			ZipArchiveEntry entry;
			if (name == null || !_entries.TryGetValue(name.Replace('\\', '/'), out entry))
				return null;
			long offset;
			lock (_stream)
			{
				offset = _reader.GetDataOffset(entry);
			}
			return _strategy.GetDecodedStream(new BoundedInputStream(_stream, offset, entry.CompressedSize), entry.CompressionMethod);
		}

		public void Dispose()
		{
			if (!_leaveOpen)
				_stream.Dispose();
		}
	}
}
