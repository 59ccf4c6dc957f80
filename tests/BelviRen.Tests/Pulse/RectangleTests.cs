/*
 * Checks which edges Rectangle.Contains includes, and the bounding rectangle of a rotated
 * rectangle.
 */
using Pulse;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class RectangleTests
	{
		[Fact]
		public void ContainsTakesTheLeftAndTopEdgesOnly()
		{
			var r = new Rectangle(10, 20, 30, 40);

			Assert.True(r.Contains(new Point(10, 20)));
			// The right edge, 10 + 30 = 40, and the bottom edge, 20 + 40 = 60, lie outside.
			Assert.False(r.Contains(new Point(40, 30)));
			Assert.False(r.Contains(new Point(20, 60)));
		}

		[Fact]
		public void BoundingRectangleOfARotatedNodeCoversItsCorners()
		{
			RectangleF world;
			// Relative to the origin the corners span x -5..5 and y 0..20. Turned they span x
			// -20..0 and y -5..5, and adding (100, 100) gives 80..100 and 95..105.
			RectangleF.BoundingRectangle(new Vector2D(100f, 100f), new Vector2D(5f, 0f), new Rectangle(0, 0, 10, 20),
				Matrix2D.CreateRotation(MathHelper.PiOver2), out world);

			// A quarter turn maps (x, y) to (-y, x) around the origin (5, 0).
			Assert.Equal(80f, world.X, 3);
			Assert.Equal(95f, world.Y, 3);
			Assert.Equal(20f, world.Width, 3);
			Assert.Equal(10f, world.Height, 3);
		}
	}
}
