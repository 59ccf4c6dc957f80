/*
 * Sizes and positions a scroll bar slider along one axis from the content size, the viewport size
 * and the slider track length. UpdateScrollBarParams caches these values for the bar's direction,
 * and UpdatePosition uses them, so the cache must be filled first. UpdatePosition shortens the
 * slider while the content is dragged past either end and maps the content offset onto the free
 * part of the track. DrawSelf stretches the sprite over the resulting BoundingRect.
 */
namespace Pulse.Scene
{
	public class ScrollBarNode : AbstractScrollBarNode
	{
		/// <summary>
		/// Static, so it sets the minimum slider length for every instance.
		/// </summary>
		public static int MinimalBarSize = 10;

		public string SpriteName;

		public readonly Pulse.Renderers.AbstractSpriteRenderer SpriteRenderer;

		private int _orientedScrollSliderSize;
		private int _orientedContentSize;
		private int _orientedViewPort;

		public ScrollBarNode(Game game,
		                     Pulse.Content.IContentManager manager,
		                     Pulse.Renderers.AbstractSpriteRenderer spriteRenderer,
		                     Direction direction)
			: base(game, manager, direction)
		{
			SpriteRenderer = spriteRenderer;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			if (!string.IsNullOrEmpty(SpriteName))
			{
				// The frame sheet is loaded only if SpriteName is set before initialization.
				SpriteRenderer.SpriteFrameSheet = ContentManager.Load<Pulse.Graphics.SpriteFrameSheet>(SpriteName);
			}
		}

		protected override void UpdateScrollBarParams(Size scrollSliderSize, Size contentSize, Size viewPortSize)
		{
			bool isHorizontal = Direction == Direction.Horizontal;
			// Keeps only the width or the height, depending on Direction; UpdatePosition reads
			// nothing else.
			_orientedScrollSliderSize = isHorizontal ? scrollSliderSize.Width : scrollSliderSize.Height;
			_orientedContentSize = isHorizontal ? contentSize.Width : contentSize.Height;
			_orientedViewPort = isHorizontal ? viewPortSize.Width : viewPortSize.Height;
		}

		public override void UpdatePosition(Vector2D contentPosition)
		{
			bool isHorizontal = Direction == Direction.Horizontal;

			float orientedContentPosition = isHorizontal ? contentPosition.X : contentPosition.Y;

			// ecs is the effective content size. When the content is pulled past its start
			// (positive position), the overshoot is added to it and the position clamped to 0, so
			// the slider shrinks.
			float ecs = _orientedContentSize;
			if (orientedContentPosition > 0)
			{
				ecs += orientedContentPosition;
				orientedContentPosition = 0.0f;
			}

			float diff = _orientedViewPort - ecs;
			// When the content is pulled past its end, the effective size grows to viewport minus
			// position, so the content's end meets the viewport's end; the position itself stays
			// the same.
			if (orientedContentPosition < diff)
			{
				ecs = _orientedViewPort - orientedContentPosition;
				orientedContentPosition = _orientedViewPort - ecs;
			}

			// Slider length equals viewport / ecs * track, but never less than MinimalBarSize:
			// viewport 100, ecs 400 and track 100 give 25, while track 20 gives 5, which is raised
			// to 10.
			int sliderSize = (int) System.Math.Max(MinimalBarSize, _orientedViewPort/ecs*_orientedScrollSliderSize);
			// Multiplying by the negative (slider - track) and dividing by the scroll range turns
			// the negative content offset into a forward offset: position -150, slider 25, track
			// 100 and range 300 give 37.5.
			orientedContentPosition *= sliderSize - _orientedScrollSliderSize;

			float diff2 = ecs - _orientedViewPort;
			// The range is zero or less only when the content fits; the position is 0 then, so
			// skipping the division avoids dividing by zero.
			if (diff2 > 0)
			{
				orientedContentPosition /= diff2;
			}

			if (isHorizontal)
			{
				TransformModel.Position = new Vector2D(orientedContentPosition, 0);
				// Only the scrolling axis changes; the cross axis keeps its current extent.
				BoundingRect = new Rectangle(0, 0, sliderSize, BoundingRect.Height);
			}
			else
			{
				TransformModel.Position = new Vector2D(0, orientedContentPosition);
				BoundingRect = new Rectangle(0, 0, BoundingRect.Width, sliderSize);
			}
		}

		protected override void DrawSelf(GameTime time, Pulse.Graphics.Batching.Batcher batcher)
		{
			SpriteRenderer.Size = BoundingRect.Size;
			SpriteRenderer.Draw(TransformModel.worldPosition,
				TransformModel.origin,
				TransformModel.worldTransform,
				TransformModel.worldColor,
				batcher.UseQuadBatcher());
		}
	}
}
