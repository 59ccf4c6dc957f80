/*
 * Eight-byte record joining a uint state index to a uint action index.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct OnEnterConnectionData
	{
		public readonly uint StateIndex;

		public readonly uint ActionIndex;
	}
}
