/*
 * Twelve bytes: a signed StateType code, then uint indices for the id and the children.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct StateData
	{
		public readonly int StateType;

		public readonly uint IdIndex;

		public readonly uint ChildrenIndicesIndex;
	}
}
