/*
 * Checks Matrix2D skew, per-axis scale and inversion, comparing floats to four decimal places.
 */
using Pulse;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class MathTests
	{
		[Fact]
		public void EqualSkewsRotateAndScaleAppliesPerAxis()
		{
			Matrix2D m;
			// Skewing both axes by a quarter turn acts as a rotation.
			Matrix2D.CreateSkew(MathHelper.PiOver2, MathHelper.PiOver2, out m);
			var scale = new Vector2D(2f, 3f);
			Matrix2D.Scale(ref m, ref scale);

			var v = Matrix2D.Multiply(m, new Vector2D(1f, 1f));

			// x goes to (0, 2) and y to (-3, 0).
			Assert.Equal(-3f, v.X, 4);
			Assert.Equal(2f, v.Y, 4);
		}

		[Fact]
		public void InverseUndoesTheTransform()
		{
			Matrix2D m;
			Matrix2D.CreateSkew(0.3f, 0.7f, out m);
			var inverse = Matrix2D.Invert(m);
			Matrix2D product;
			Matrix2D.Multiply(ref inverse, ref m, out product);

			// The inverse times the matrix must be the identity: ones at A and D, zeros at B and
			// C.
			Assert.Equal(1f, product.A, 4);
			Assert.Equal(0f, product.B, 4);
			Assert.Equal(0f, product.C, 4);
			Assert.Equal(1f, product.D, 4);
		}
	}
}
