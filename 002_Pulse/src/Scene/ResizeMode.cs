/*
 * Two modes with implicit values: Fixed is 0 and Content is 1.
 */
namespace Pulse.Scene
{
	public enum ResizeMode
	{
		Fixed,
		Content
	}
}
