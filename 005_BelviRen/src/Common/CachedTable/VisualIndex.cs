/*
 * Pairs an Index value with a RectangleF, both kept as public mutable fields.
 */
namespace BelviRen.Common.CachedTable
{
	using Pulse;
	using Pulse.MVC;

	public struct VisualIndex
	{
		public Index Index;
		public RectangleF VisualRect;

		public VisualIndex(Index index, RectangleF rect)
		{
			Index = index;
			VisualRect = rect;
		}
	}
}
