/*
 * Checks a single ZipArchiveEntry and returns a bool.
 */
namespace Pulse.Zip
{
	public interface IZipEntryTest
	{
		bool CheckEntry(ZipArchiveEntry entry);
	}
}
