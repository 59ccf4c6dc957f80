/*
 * Outline modes with implicit values, from None at 0 through Inside at 3.
 */
namespace Pulse.TtfFont
{
	public enum OutlineType
	{
		None,
		Normal,
		Outside,
		Inside
	}
}
