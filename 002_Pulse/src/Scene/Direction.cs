/*
 * Two orientations with implicit values: Horizontal is 0 and Vertical is 1.
 */
namespace Pulse.Scene
{
	public enum Direction
	{
		Horizontal,
		Vertical
	}
}
