/*
 * Eight bytes: a uint name index followed by a signed value type code.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct PropertyData
	{
		public readonly uint NameIndex;

		public readonly int ValueType;
	}
}
