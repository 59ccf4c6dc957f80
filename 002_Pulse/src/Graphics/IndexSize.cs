/*
 * Width of one index, whose value is its size in bytes: 1 or 2.
 */
namespace Pulse.Graphics
{
    public enum IndexSize
    {
        UnsignedByte = 1,
        UnsignedShort = 2,
    }
}
