/*
 * Effect codes as consecutive int constants 0 to 11, with None as 0; Effects is an int array and
 * NodeIndex is the uint node they apply to.
 */
namespace Pulse.Resource.SceneBin
{
	public struct EffectBindingResource
	{
		public const int None = 0;

		public const int Brightness = 1;

		public const int Contrast = 2;

		public const int Saturation = 3;

		public const int Hue = 4;

		public const int Yuv = 5;

		public const int ColorModulation = 6;

		public const int ColorOffset = 7;

		public const int Mask = 8;

		public const int MultiTexture = 9;

		public const int Blur = 10;

		public const int Glow = 11;

		public int[] Effects;

		public uint NodeIndex;
	}
}
