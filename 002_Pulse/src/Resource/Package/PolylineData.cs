/*
 * Eight bytes: a uint name index and a uint index for the lines.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct PolylineData
	{
		public readonly uint NameIndex;

		public readonly uint LinesIndicesIndex;
	}
}
