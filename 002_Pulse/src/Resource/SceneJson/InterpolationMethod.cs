/*
 * Implicit values from zero: Linear is 0, Cubic 1 and Bezier 2.
 */
namespace Pulse.Resource.SceneJson
{
	public enum InterpolationMethod
	{
		Linear,
		Cubic,
		Bezier
	}
}
