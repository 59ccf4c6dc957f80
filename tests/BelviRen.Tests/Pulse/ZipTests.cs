/*
 * Builds a small archive in memory with the framework's ZipArchive, holding a stored entry, a
 * deflated entry and a directory entry. It then reads that archive through Pulse's ZipArchive to
 * check both compression methods and the lookups that yield null.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;
using PulseZip = Pulse.Zip.ZipArchive;

namespace BelviRen.Tests.Pulse
{
	public class ZipTests
	{
		static MemoryStream MakeArchive()
		{
			var stream = new MemoryStream();
			// leaveOpen is true so the MemoryStream outlives the writer, whose disposal finishes
			// the archive; the position is then rewound for reading.
			using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
			{
				Write(zip, "ui/stored.txt", "plain", CompressionLevel.NoCompression);
				Write(zip, "ui/packed.txt", new string('a', 500), CompressionLevel.Optimal);
				zip.CreateEntry("ui/");
			}
			stream.Position = 0;
			return stream;
		}

		static void Write(ZipArchive zip, string name, string text, CompressionLevel level)
		{
			using (var writer = new StreamWriter(zip.CreateEntry(name, level).Open(), Encoding.ASCII))
				writer.Write(text);
		}

		static string Read(Stream stream)
		{
			using (var reader = new StreamReader(stream, Encoding.ASCII))
				return reader.ReadToEnd();
		}

		[Fact]
		public void StoredAndDeflatedEntriesReadBack()
		{
			// With the second argument false, "UI/Packed.txt" still finds the lower-case entry;
			// the next test passes true, and the same change of case gives null.
			using (var archive = new PulseZip(MakeArchive(), false, false))
			{
				Assert.Equal("plain", Read(archive.OpenStream("ui/stored.txt")));
				Assert.Equal(new string('a', 500), Read(archive.OpenStream("UI/Packed.txt")));
			}
		}

		[Fact]
		public void MissingEntriesDirectoriesAndOtherCaseGiveNull()
		{
			using (var archive = new PulseZip(MakeArchive(), true, false))
			{
				Assert.Null(archive.OpenStream("ui/none.txt"));
				Assert.Null(archive.OpenStream("ui/"));
				Assert.Null(archive.OpenStream("UI/stored.txt"));
			}
		}
	}
}
