/*
 * Twelve bytes: a signed NodeType code, then uint index fields for properties and methods.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct NodeTypeData
	{
		public readonly int NodeType;

		public readonly uint PropertiesIndicesIndex;

		public readonly uint MethodsIndicesIndex;
	}
}
