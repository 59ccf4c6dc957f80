using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Pulse;
using Pulse.Storage;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class StorageTests
	{
		[Fact]
		public void ZipArchiveOpensFromAStorageAndAMissingFileGivesNone()
		{
			var zip = new MemoryStream();
			using (var writer = new ZipArchive(zip, ZipArchiveMode.Create, true))
			using (var entry = new StreamWriter(writer.CreateEntry("a.txt").Open()))
				entry.Write("hello");
			var storage = new MemoryStorage { Files = { { "pack.zip", zip.ToArray() } } };

			using (var archive = storage.CreateZipArchive("pack.zip"))
			using (var reader = new StreamReader(archive.OpenStream("a.txt")))
				Assert.Equal("hello", reader.ReadToEnd());
			Assert.Null(storage.CreateZipArchive("none.zip"));
		}

		class MemoryStorage : IStorage
		{
			public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

			public Stream OpenStream(string name)
			{
				byte[] data;
				return Files.TryGetValue(name, out data) ? new MemoryStream(data) : null;
			}

			public bool StreamExists(string name) { return Files.ContainsKey(name); }
			public string GetDirectoryName(string path) { return Path.GetDirectoryName(path); }
			public string GetFileName(string path) { return Path.GetFileName(path); }
			public string CombinePath(string path1, string path2) { return Path.Combine(path1, path2); }
			public StorageEntry[] GetEntries() { return new StorageEntry[0]; }
			public void Dispose() { }
		}
	}
}
