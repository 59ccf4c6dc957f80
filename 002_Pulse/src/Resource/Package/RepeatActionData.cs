/*
 * Eight bytes: a signed iteration count, then the uint index of the child.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct RepeatActionData
	{
		public readonly int Iterations;

		public readonly uint ChildIndex;
	}
}
