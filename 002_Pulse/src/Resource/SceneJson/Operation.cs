/*
 * Implicit values from zero: Set is 0, Add 1 and Mult 2.
 */
namespace Pulse.Resource.SceneJson
{
	public enum Operation
	{
		Set,
		Add,
		Mult
	}
}
