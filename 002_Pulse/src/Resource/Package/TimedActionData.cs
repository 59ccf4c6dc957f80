/*
 * Eight bytes: a signed Duration, then the uint index of the child.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TimedActionData
	{
		public readonly int Duration;

		public readonly uint ChildIndex;
	}
}
