/*
 * Embeds the 16-byte LinearInterpolateActionData as its first field, then adds four 4-byte fields,
 * for 32 bytes in all with no padding.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct InterpolateActionData
	{
		public readonly LinearInterpolateActionData InterpolateData;

		public readonly int InterpolateType;

		public readonly uint ControlPointsIndicesIndex;

		public readonly int TimeFunctionType;

		public readonly uint TimeFunctionParametersIndicesIndex;
	}
}
