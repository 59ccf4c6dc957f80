/*
 * Four signed ints, 16 bytes in order; these value indices are int, while many index fields in the
 * sibling records are uint.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct LinearInterpolateActionData
	{
		public readonly int ValueType;

		public readonly int StartValueIndex;

		public readonly int EndValueIndex;

		public readonly int Duration;
	}
}
