/*
 * Eight bytes: a signed Length followed by a signed Offset.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct StringData
	{
		public readonly int Length;

		public readonly int Offset;
	}
}
