using System;
using System.IO;
using System.IO.Compression;

namespace Pulse.Zip
{
	/// <summary>
	/// The archive handling used by default: plain archives, stored and deflated entries.
	/// </summary>
	internal class ZipStrategy : IZipStrategy, IZipEntryTest
	{
		public static readonly ZipStrategy Default = new ZipStrategy();

		public AbstractZipReader GetZipReader(Stream input)
		{
			return new ZipReader(input);
		}

		public Stream GetDecodedStream(Stream input, CompressionMethod method)
		{
			switch (method)
			{
				case CompressionMethod.Store:
					return input;
				case CompressionMethod.Deflate:
					// Inflated whole, so the entry can seek like a stored one.
					var inflated = new MemoryStream();
					using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
						deflate.CopyTo(inflated);
					inflated.Position = 0;
					return inflated;
				default:
					throw new NotSupportedException("Zip compression method " + method);
			}
		}

		public IZipEntryTest GetEntryTest()
		{
			return this;
		}

		/// <summary>
		/// Keeps the files this strategy can decode; directories are left out.
		/// </summary>
		public bool CheckEntry(ZipArchiveEntry entry)
		{
			return !entry.IsDirectory && (entry.CompressionMethod == CompressionMethod.Store || entry.CompressionMethod == CompressionMethod.Deflate);
		}
	}
}
