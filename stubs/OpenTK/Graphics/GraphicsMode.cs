// Stands in for OpenTK.Graphics' GraphicsMode, ColorFormat and GLVersion of Xamarin's OpenTK: the
// format asked for a GL surface, kept as given.
namespace OpenTK.Graphics
{
	public enum GLVersion
	{
		ES2 = 2
	}

	/// <summary>
	/// Bits per channel for a pixel size: 32 is 8888, 24 is 888, 16 is 565.
	/// </summary>
	public struct ColorFormat
	{
		public ColorFormat(int bpp)
			: this()
		{
			BitsPerPixel = bpp;
			switch (bpp)
			{
				case 32:
					Red = Green = Blue = Alpha = 8;
					break;
				case 24:
					Red = Green = Blue = 8;
					break;
				case 16:
					Red = 5;
					Green = 6;
					Blue = 5;
					break;
			}
		}

		public int Red { get; private set; }
		public int Green { get; private set; }
		public int Blue { get; private set; }
		public int Alpha { get; private set; }
		public int BitsPerPixel { get; private set; }
	}

	public class GraphicsMode
	{
		public GraphicsMode(ColorFormat color, int depth, int stencil, int samples, int buffers, bool stereo)
		{
			ColorFormat = color;
			Depth = depth;
			Stencil = stencil;
			Samples = samples;
			Buffers = buffers;
			Stereo = stereo;
		}

		public ColorFormat ColorFormat { get; private set; }
		public int Depth { get; private set; }
		public int Stencil { get; private set; }
		public int Samples { get; private set; }
		public int Buffers { get; private set; }
		public bool Stereo { get; private set; }
	}
}
