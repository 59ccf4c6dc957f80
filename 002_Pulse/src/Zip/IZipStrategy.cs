/*
 * Supplies a zip reader, a decoded stream for each compression method, and an entry test.
 */
using System.IO;

namespace Pulse.Zip
{
	public interface IZipStrategy
	{
		AbstractZipReader GetZipReader(Stream input);

		Stream GetDecodedStream(Stream input, CompressionMethod method);

		IZipEntryTest GetEntryTest();
	}
}
