/*
 * Main program with write-only color, mask and tex-fix inputs, plus one call that sets four color
 * adjustments.
 */
namespace Pulse.Graphics
{
	public interface IDefaultProgram : IProgram
	{
		ColorF Color { set; }

	    void SetParams(float brightness, float contrast, float saturation, float hue);

		MaskParameters MaskParameters { set; }
		Vector2D TexFixVector { set; }
	}
}
