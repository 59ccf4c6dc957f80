/*
 * ZIP compression method codes; 7 has no name between Implode and Deflate.
 */
namespace Pulse.Zip
{
	public enum CompressionMethod
	{
		Store = 0x0,
		Shrunk = 0x1,
		ReduceFactor1 = 0x2,
		ReduceFactor2 = 0x3,
		ReduceFactor3 = 0x4,
		ReduceFactor4 = 0x5,
		Implode = 0x6,
		Deflate = 0x8,
		Deflate64 = 0x9
	}
}
