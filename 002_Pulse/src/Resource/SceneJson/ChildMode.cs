/*
 * Exclusive is 0 and Parallel is 1, the same numbers as StateResource's ExclusiveState and
 * ParallelState.
 */
namespace Pulse.Resource.SceneJson
{
	public enum ChildMode
	{
		Exclusive,
		Parallel
	}
}
