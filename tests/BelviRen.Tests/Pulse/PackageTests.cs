/*
 * Builds packages byte by byte with BinaryWriter and reads them back. SectionFetcher walks a raw
 * buffer of typed sections. BinaryPackage reads a header, a zlib-compressed block of sections and
 * the raw file data after it. Each section is a type word, a byte size, a count word and then its
 * payload, which is the layout the Section helper writes.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Pulse.Resource.Package;
using Pulse.Resource.SceneBin;
using Pulse.Resource.Sprite;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class PackageTests
	{
		[Fact]
		public unsafe void SectionsAreFoundByTypeAndUnknownOnesSkipped()
		{
			var data = new MemoryStream();
			var writer = new BinaryWriter(data);
			// The size 16 covers the count word 3 and the three ints 7, 8 and 9.
			writer.Write(SectionFetcher.IntSection); writer.Write(16u); writer.Write(3); writer.Write(7); writer.Write(8); writer.Write(9);
			// Type 999 is unknown; its byte size of 4 lets the fetcher step over the -1.
			writer.Write(999); writer.Write(4u); writer.Write(-1);
			writer.Write(SectionFetcher.SizeSection); writer.Write(12u); writer.Write(1); writer.Write(640); writer.Write(480);
			byte[] bytes = data.ToArray();

			// Pins the array so the pointer handed to SectionFetcher stays valid.
			fixed (byte* buffer = bytes)
			{
				// 3 is the number of sections in the buffer, the unknown one included.
				var fetcher = new SectionFetcher(buffer, 3);

				UnsafeArray ints = fetcher.Sections[SectionFetcher.IntSection];
				Assert.Equal(3, ints.ElementsCount);
				// The pointer starts after the count word, so index 2 holds 9.
				Assert.Equal(9, ((int*) ints.Pointer)[2]);
				UnsafeArray sizes = fetcher.Sections[SectionFetcher.SizeSection];
				Assert.Equal(1, sizes.ElementsCount);
				// Index 1 holds 480, which comes after 640.
				Assert.Equal(480, ((int*) sizes.Pointer)[1]);
			}
		}

		[Fact]
		public void BinaryPackageReadsFilesSpritesAndScenesByName()
		{
			var sections = new MemoryStream();
			var writer = new BinaryWriter(sections);
			Section(writer, SectionFetcher.DataSection, 1, 0, 3, 0);
			// Pairs each name's length with its byte offset into the names below: 7,0 is
			// "tex.png", 13,7 "button.sprite", 10,20 "main.scene", 2,30 "Id" and 4,32 "root".
			Section(writer, SectionFetcher.StringSection, 5, 7, 0, 13, 7, 10, 20, 2, 30, 4, 32);
			byte[] names = Encoding.UTF8.GetBytes("tex.pngbutton.spritemain.sceneIdroot");
			// Written by hand because the payload is bytes, not int words, so the size is 4 plus
			// the byte count.
			writer.Write(SectionFetcher.ByteSection); writer.Write(4 + names.Length); writer.Write(names.Length); writer.Write(names);
			Section(writer, SectionFetcher.IntArraySection, 3, 1, 0, 0, 0, 1, 1);
			Section(writer, SectionFetcher.IntSection, 2, 0, 4);
			Section(writer, SectionFetcher.SpriteFrameSection, 1, 1, 2, 0, 0, 32, 16, 32, 16, 0, 0, 0, 0);
			Section(writer, SectionFetcher.SpriteSheetSection, 1, 1, 0, 0);
			Section(writer, SectionFetcher.PropertySection, 1, 3, PropertyTypeResource.String);
			Section(writer, SectionFetcher.NodeTypeSection, 1, NodeResource.ContainerNode, 0, 1);
			Section(writer, SectionFetcher.ContainerSection, 1, 0, 0, 2, 1);
			Section(writer, SectionFetcher.SceneSection, 1, 2, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
			var packed = new MemoryStream();
			// leaveOpen keeps packed usable after the deflater is disposed, and disposing the
			// deflater flushes the compressed data.
			using (var deflater = new ZLibStream(packed, CompressionLevel.Optimal, true))
				deflater.Write(sections.ToArray());

			var file = new MemoryStream();
			writer = new BinaryWriter(file);
			writer.Write(PackageFile.SV3a); writer.Write(0); writer.Write(0);
			// The block header gives the compressed length, then the uncompressed length, then the
			// ZlibCompressed flag.
			writer.Write(11); writer.Write((int)packed.Length); writer.Write((int)sections.Length); writer.Write(SectionHeader.ZlibCompressed);
			writer.Write(packed.ToArray());
			// These bytes follow the compressed block, and "tex.png" reads back as them.
			writer.Write(new byte[] { 9, 8, 7 });
			file.Position = 0;

			using (var package = new BinaryPackage(file, true))
			{
				Assert.Equal(new[] { "tex.png" }, package.GetEntries(typeof(Stream)));
				Assert.Equal(new byte[] { 9, 8, 7 }, ((MemoryStream)package.ReadResource<Stream>("tex.png")).ToArray());
				var sprite = package.ReadResource<SpriteResource>("button.sprite");
				Assert.Equal("tex.png", sprite.TextureName);
				Assert.Equal(32, sprite.Frames[0].SourceRectangle.Width);
				Assert.Equal(2, sprite.Frames[0].Offset.Y);
				// Asking for a sprite's name as a Stream yields null.
				Assert.Null(package.ReadResource<Stream>("button.sprite"));
				var scene = package.ReadResource<SceneResource>("main.scene");
				// NodesIndices picks out the root node; its first property is named "Id" and holds
				// "root".
				var root = (ContainerResource)scene.Nodes[scene.NodesIndices[0]];
				Assert.Equal("Id", root.NodeType.PropertyTypes[root.PropertiesIndices[0]].Name);
				Assert.Equal(new object[] { "root" }, root.PropertiesValue);
			}
			// Disposing the package closed the stream it was given together with true.
			Assert.False(file.CanRead);
		}

		[Fact]
		public void BinaryPackageRefusesAStreamThatIsNoPackage()
		{
			var package = new BinaryPackage(new MemoryStream(new byte[64]), true);
			// Construction does not throw; the failure only shows up at the first read.
			Assert.Throws<InvalidDataException>(() => package.GetEntries(typeof(Stream)));
		}

		private static void Section(BinaryWriter writer, int type, int count, params int[] words)
		{
			// The size covers the count word plus the payload: 4 + 4 bytes per word.
			writer.Write(type); writer.Write(4 + words.Length * 4); writer.Write(count);
			foreach (int word in words)
				writer.Write(word);
		}
	}
}
