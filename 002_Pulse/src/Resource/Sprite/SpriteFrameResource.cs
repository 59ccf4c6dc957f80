/*
 * Frame geometry: an offset point, a source rectangle, a size and a nine-patch rectangle.
 */
namespace Pulse.Resource.Sprite
{
	public struct SpriteFrameResource
	{
		public Point Offset;

		public Rectangle SourceRectangle;

		public Size Dimension;

		public Rectangle NinePatch;
	}
}
