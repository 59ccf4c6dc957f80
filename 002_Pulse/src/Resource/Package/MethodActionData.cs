using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	/// <summary>
	/// Twelve-byte record; DoOnInterrupt is an int rather than a bool, so every field stays 4 bytes
	/// wide.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct MethodActionData
	{
		public readonly int DoOnInterrupt;

		public readonly uint ValueTypesIndices;

		public readonly uint ValuesIndices;
	}
}
