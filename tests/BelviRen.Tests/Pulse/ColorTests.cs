using Pulse;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class ColorTests
	{
		[Fact]
		public void MultiplyScalesByTheOtherColourAndWhiteKeepsIt()
		{
			var color = new Color(200, 100, 50, 255);
			var white = Color.White;
			var half = new Color(128, 128, 128, 128);
			Color kept, scaled;

			Color.Multiply(ref color, ref white, out kept);
			Color.Multiply(ref color, ref half, out scaled);

			Assert.Equal(color, kept);
			Assert.Equal(new Color(100, 50, 25, 128), scaled);
		}

		[Fact]
		public void SumsSaturateAndFloatColoursScaleToOne()
		{
			Assert.Equal(new Color(255, 30, 0, 255), new Color(200, 10, 0, 255) + new Color(100, 20, 0, 1));

			var f = new ColorF(new Color(255, 0, 51, 255));
			Assert.Equal(1f, f.R);
			Assert.Equal(0.2f, f.B, 4);
			Assert.Equal(new Color(0, 50, 100, 255), Color.LinearInterpolation(new Color(0, 0, 0, 255), new Color(0, 100, 200, 255), 0.5f));
		}
	}
}
