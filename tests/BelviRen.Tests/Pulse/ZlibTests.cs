using System.IO;
using System.IO.Compression;
using Pulse.Internal.NativeBindings.ZLib;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class ZlibTests
	{
		[Fact]
		public unsafe void InflateGivesBackWhatWasCompressed()
		{
			var original = new byte[20000];
			for (int i = 0; i < original.Length; i++)
				original[i] = (byte)("engine "[i % 7] + i / 1000);
			var packed = new MemoryStream();
			using (var deflater = new ZLibStream(packed, CompressionLevel.Optimal, true))
				deflater.Write(original, 0, original.Length);
			var compressed = packed.ToArray();
			var output = new byte[original.Length];

			var zlib = new ZLib();
			Assert.Equal(ReturnCode.Ok, zlib.InflateInit(15));
			fixed (byte* input = compressed)
			fixed (byte* target = output)
			{
				zlib.InBuffer = (System.IntPtr)input;
				zlib.InAvailableBytes = compressed.Length;
				zlib.OutBuffer = (System.IntPtr)target;
				zlib.OutAvailableBytes = output.Length;
				Assert.Equal(ReturnCode.StreamEnd, zlib.Inflate(FlushType.Finish));
			}
			Assert.Equal(0, zlib.InAvailableBytes);
			Assert.Equal(0, zlib.OutAvailableBytes);
			Assert.Equal(ReturnCode.Ok, zlib.InflateEnd());
			Assert.Equal(original, output);
		}
	}
}
