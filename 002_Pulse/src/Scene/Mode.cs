/*
 * Four layering modes with implicit values, from AlwaysBottom at 0 to Modal at 3.
 */
namespace Pulse.Scene
{
	public enum Mode
	{
		AlwaysBottom,
		Normal,
		AlwaysTop,
		Modal
	}
}
