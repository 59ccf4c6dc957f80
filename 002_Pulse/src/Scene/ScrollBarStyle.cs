/*
 * Four scroll bar styles with implicit values, from Auto at 0 to Hidden at 3.
 */
namespace Pulse.Scene
{
	public enum ScrollBarStyle
	{
		Auto,
		DependsContent,
		AlwaysVisible,
		Hidden
	}
}
