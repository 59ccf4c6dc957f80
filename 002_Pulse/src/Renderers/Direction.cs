/*
 * Layout enums. In the alignment and stretch-mode enums None has value 0, which is what default(T)
 * yields.
 */
namespace Pulse.Renderers
{
	public enum HAlignment 
	{
		None, Left, Center, Right
	}

	public enum VAlignment
	{
		None, Top, Center, Bottom
	}

	public enum Direction
	{
		LeftToRight, RightToLeft
	}

	public enum StretchMode
	{
		None, Fill, Fit,
		UniformToFill
	}

	public enum StretchDirection
	{
		Both, DownOnly, UpOnly
	}
}
