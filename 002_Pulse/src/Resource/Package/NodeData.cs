/*
 * Twelve bytes: a signed node type index followed by two uint index fields for properties and
 * values.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct NodeData
	{
		public readonly int NodeTypeIndex;

		public readonly uint PropertiesIndicesIndex;

		public readonly uint ValuesIndicesIndex;
	}
}
