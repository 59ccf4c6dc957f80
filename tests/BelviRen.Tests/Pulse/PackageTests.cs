using System.IO;
using Pulse.Resource.Package;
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
			writer.Write(SectionFetcher.IntSection); writer.Write(16u); writer.Write(3); writer.Write(7); writer.Write(8); writer.Write(9);
			writer.Write(999); writer.Write(4u); writer.Write(-1);
			writer.Write(SectionFetcher.SizeSection); writer.Write(12u); writer.Write(1); writer.Write(640); writer.Write(480);
			byte[] bytes = data.ToArray();

			fixed (byte* buffer = bytes)
			{
				var fetcher = new SectionFetcher(buffer, 3);

				UnsafeArray ints = fetcher.Sections[SectionFetcher.IntSection];
				Assert.Equal(3, ints.ElementsCount);
				Assert.Equal(9, ((int*) ints.Pointer)[2]);
				UnsafeArray sizes = fetcher.Sections[SectionFetcher.SizeSection];
				Assert.Equal(1, sizes.ElementsCount);
				Assert.Equal(480, ((int*) sizes.Pointer)[1]);
			}
		}
	}
}
