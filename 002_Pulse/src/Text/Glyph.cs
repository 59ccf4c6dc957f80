using Pulse.Graphics;

namespace Pulse.Text
{
	/// <summary>
	/// One character of a glyph map: where it lies in the texture, how far it is drawn from the
	/// pen position (Offset), and the room it takes on the line (Size: advance and line height).
	/// </summary>
	public class Glyph
	{
		public readonly Texture2D Texture;
		public readonly int Id;
		public readonly Rectangle SourceRectangle;
		public readonly Point Offset;
		public readonly Size Size;

		public Glyph(Texture2D texture, int id, Rectangle sourceRectangle, Point offset, Size size)
		{
			Texture = texture;
			Id = id;
			SourceRectangle = sourceRectangle;
			Offset = offset;
			Size = size;
		}
	}
}
