/*
 * Two modes with implicit values: Auto is 0 and Manual is 1.
 */
namespace Pulse.Scene
{
	public enum ComponentLifeMode
	{
		Auto,
		Manual
	}
}
