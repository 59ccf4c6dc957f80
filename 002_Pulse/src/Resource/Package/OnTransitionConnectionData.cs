/*
 * Eight-byte record joining a uint transition index to a uint action index.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct OnTransitionConnectionData
	{
		public readonly uint TransitionIndex;

		public readonly uint ActionIndex;
	}
}
