/*
 * An unmanaged byte pointer with an element count and an element size; the struct holds no
 * reference to the memory's owner.
 */
namespace Pulse.Resource.Package
{
	public struct UnsafeArray
	{
		public unsafe byte* Pointer;

		public int ElementsCount;

		public int ElementSize;
	}
}
