/*
 * Packs one asset under "assets/" in an in-memory zip, reads it back through ZipStorage into a
 * ContentManager on a started TestActivity, and checks it. The PNG is built by hand: signature,
 * IHDR, one zlib-compressed IDAT of unfiltered rows and IEND, each chunk with its CRC-32.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using Pulse;
using Pulse.Audio;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Images;
using Pulse.Storage;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	/// <summary>
	/// Android's assets come out of the package file through ZipStorage; these are stored deflated.
	/// </summary>
	[Collection("One activity")]
	public class ZippedAssetTests
	{
		/// <summary>
		/// A 3x2 PNG with a half-transparent red corner: its texture has its size, and the platform's
		/// decoder gives its pixels premultiplied.
		/// </summary>
		[Fact]
		public void DeflatedPngLoadsThroughThePlatformsImageProviderIntoATextureOfItsSize()
		{
			var rgba = new byte[] { 200, 100, 50, 255, 0, 255, 0, 255, 0, 0, 255, 255, 9, 9, 9, 255, 90, 90, 90, 255, 255, 0, 0, 128 };
			LoadAsset("logo.png", stream => WritePng(stream, 3, 2, rgba), content =>
			{
				var texture = content.Load<Texture2D>("logo.png");
				Assert.Equal(3, texture.Width);
				Assert.Equal(2, texture.Height);
				using (var image = content.Load<Image>("logo.png"))
				{
					var pixels = new byte[3 * 2 * 4];
					Marshal.Copy(image.GetData(), pixels, 0, pixels.Length);
					Assert.Equal(new byte[] { 200, 100, 50, 255 }, pixels[0..4]);
					// The last pixel, 255,0,0 at alpha 128, premultiplies to 255*128/255 = 128
					// red.
					Assert.Equal(new byte[] { 128, 0, 0, 128 }, pixels[20..24]);
				}
			});
		}

		private static void LoadAsset(string name, Action<Stream> write, Action<ContentManager> check)
		{
			var package = new MemoryStream();
			// Disposing the entry and then the zip writes the central directory; leaveOpen keeps
			// the package stream for ZipStorage.
			using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
			using (var entry = zip.CreateEntry("assets/" + name, CompressionLevel.Optimal).Open())
				write(entry);
			var activity = new TestActivity();
			activity.Start();
			using (var assets = new ZipStorage(new global::Pulse.Zip.ZipArchive(package, false, false), "assets"))
			using (var content = new ContentManager(new Game(activity.Platform), assets))
				check(content);
			activity.Destroy();
		}

		private static void WritePng(Stream stream, int width, int height, byte[] rgba)
		{
			stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			// Bit depth 8 and colour type 6 (RGBA); the last three header bytes stay zero for
			// default compression, filter and interlacing.
			header[8] = 8;
			header[9] = 6;
			WriteChunk(stream, "IHDR", header);
			var rows = new MemoryStream();
			using (var zlib = new ZLibStream(rows, CompressionLevel.Optimal, true))
			{
				for (var y = 0; y < height; y++)
				{
					// Each row starts with filter type 0, so its bytes are stored unchanged.
					zlib.WriteByte(0);
					zlib.Write(rgba, y * width * 4, width * 4);
				}
			}
			WriteChunk(stream, "IDAT", rows.ToArray());
			WriteChunk(stream, "IEND", new byte[0]);
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			// Bitwise CRC-32 over type and data; 0u - (crc & 1) is all ones only when the low bit
			// is set, so the polynomial is XORed in without a branch.
			var crc = ~0u;
			foreach (var b in body)
			{
				crc ^= b;
				for (var k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			// The length counts the data alone, big-endian, and comes before the type.
			var number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			stream.Write(number);
			stream.Write(body);
			BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			stream.Write(number);
		}
	}
}
