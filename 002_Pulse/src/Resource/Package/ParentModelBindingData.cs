/*
 * Eight bytes: the uint parent model node index first, then the uint bound node index.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ParentModelBindingData
	{
		public readonly uint ParentModelNodeIndex;

		public readonly uint NodeIndex;
	}
}
