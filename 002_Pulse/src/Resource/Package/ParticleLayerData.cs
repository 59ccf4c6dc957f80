/*
 * Seven 4-byte fields, 28 bytes in order; BirthIndex and DeathIndex are signed, while the emitter,
 * capacity, sprite and mask fields are uint.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ParticleLayerData
	{
		public readonly uint EmitterIndex;

		public readonly uint Capacity;

		public readonly int ParticlesFlags;

		public readonly uint SpriteNameIndex;

		public readonly uint ColorMaskNameIndex;

		public readonly int BirthIndex;

		public readonly int DeathIndex;
	}
}
