namespace Pulse.Graphics
{
	// A NinePatchFrame is a SpriteFrame which contains the geometry needed to apply a 9-Patch texture.
	public class NinePatchFrame : SpriteFrame
	{
		/// <summary>
		/// NinePatch is in the same space as Offset, so subtracting Offset gives positions relative
		/// to the source rectangle.
		/// </summary>
		public readonly Rectangle NinePatch;
		public readonly float Nu1, Nv1, Nu2, Nv2, Nu3, Nv3, Nu4, Nv4;
		public readonly int LeftPartWidth, TopPartHeight, RightPartWidth, BottomPartHeight;
	
		public NinePatchFrame(Texture2D texture, Rectangle sourceRect, Point offset, Size dimension, Rectangle ninePatchRectangle) : base(texture, sourceRect, offset, dimension)
		{
			// Define rectangles.
			NinePatch = ninePatchRectangle;

			// Clamp p1 and p1h inside sourceRect.
			LeftPartWidth = NinePatch.X - Offset.X;
			// Clamped to 0..SourceWidth so the left part never falls outside the source rectangle.
			if(LeftPartWidth < 0) { LeftPartWidth = 0; }
			if(LeftPartWidth > SourceWidth) { LeftPartWidth = SourceWidth; }

			// Clamp p2 and p2h inside sourceRect/
			int centerWidth = NinePatch.Width;
			// The center is shortened, never the left part, so the three widths always sum to
			// SourceWidth; e.g. width 40, left 10, center 50 gives center 30, right 0.
			if(centerWidth + LeftPartWidth > SourceWidth) { centerWidth = SourceWidth - LeftPartWidth; }
			RightPartWidth = SourceWidth - (LeftPartWidth + centerWidth);

			// Clamp p1h and p1v inside sourceRect.
			TopPartHeight = NinePatch.Y - Offset.Y;
			if(TopPartHeight < 0) { TopPartHeight = 0; }
			if(TopPartHeight > SourceHeight) { TopPartHeight = SourceHeight; }

			// Clamp p2h and p2ah inside sourceRect/
			int centerHeight = NinePatch.Height;
			// Same rule vertically: left and right become top and bottom, and the three heights
			// always sum to SourceHeight.
			if(centerHeight + TopPartHeight > SourceHeight) { centerHeight = SourceHeight - TopPartHeight; }
			BottomPartHeight = SourceHeight - (TopPartHeight + centerHeight);

			// Compute normalized texture coordinates that defines nine-patch sprite.
			Nu1 = SourceX * texture.InverseWidth;
			// The four u values are cumulative edges, so Nu4 always equals (SourceX + SourceWidth)
			// * InverseWidth.
			Nu2 = (SourceX + LeftPartWidth) * texture.InverseWidth;
			Nu3 = (SourceX + LeftPartWidth + centerWidth) * texture.InverseWidth;
			Nu4 = (SourceX + LeftPartWidth + centerWidth + RightPartWidth) * texture.InverseWidth;

			// Nv1..Nv4 are cumulative edges like the u values, ending at the bottom of the source
			// rectangle.
			Nv1 = SourceY * texture.InverseHeight;
			Nv2 = (SourceY + TopPartHeight) * texture.InverseHeight;
			Nv3 = (SourceY + TopPartHeight + centerHeight) * texture.InverseHeight;
			Nv4 = (SourceY + TopPartHeight + centerHeight + BottomPartHeight) * texture.InverseHeight;
		}
	}
}
