/*
 * Six implicit values, from Linear at 0 through ParametricQuadOut at 5.
 */
namespace Pulse.Resource.SceneJson
{
	public enum TimeFunctionType
	{
		Linear,
		CubicBezier,
		QuadIn,
		QuadOut,
		ParametricQuadIn,
		ParametricQuadOut
	}
}
