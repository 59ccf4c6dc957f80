/*
 * Eight-byte record of a uint name index and a uint value-types index.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct MethodData
	{
		public readonly uint NameIndex;

		public readonly uint ValueTypesIndices;
	}
}
