/*
 * Moves a scroll bar thumb along one axis in step with content scrolling and draws it with a
 * sprite renderer. UpdateScrollBarParams must run before UpdatePosition, because it computes the
 * travel distance and the factor that maps a content offset to a thumb offset. The sprite sheet is
 * loaded by name on initialization only when SpriteName is non-empty.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Renderers;

namespace Pulse.Scene
{
    public class FixedScrollBarNode : AbstractScrollBarNode
    {
        private float _factor;
        private float _distance;

        public readonly AbstractSpriteRenderer SpriteRenderer;
        public string SpriteName;

        public FixedScrollBarNode(Game game, IContentManager manager, AbstractSpriteRenderer spriteRenderer, Direction direction) : base(game, manager, direction) 
        {
            SpriteRenderer = spriteRenderer;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            if (!string.IsNullOrEmpty(SpriteName))
            {
                SpriteRenderer.SpriteFrameSheet = ContentManager.Load<SpriteFrameSheet>(SpriteName);
            }
        }

        protected override void UpdateScrollBarParams(Size scrollSliderSize, Size contentSize, Size viewPortSize)
        {
            bool horizontal = Direction == Direction.Horizontal;
            int sliderLength = horizontal ? scrollSliderSize.Width : scrollSliderSize.Height;
            int contentLength = horizontal ? contentSize.Width : contentSize.Height;
            int barLength = horizontal ? BoundingRect.Width : BoundingRect.Height;
            int portLength = horizontal? viewPortSize.Width : viewPortSize.Height;
            // Travel room for the bar inside the slider: a slider of 200 with a bar of 50 gives
            // 150.
            _distance = sliderLength - barLength;
            // Maps content scroll onto bar travel: content 1000 with a viewport of 400 gives 150 /
            // 600 = 0.25. Equal lengths give 0 instead of dividing by zero, which keeps the bar at
            // the start.
            _factor = contentLength != portLength ? _distance / (contentLength - portLength) : 0f;
        }

        public override void UpdatePosition(Vector2D contentPosition)
        {
            bool horizontal = Direction == Direction.Horizontal;
            // The content position is negated before scaling: X = -300 times 0.25 gives 75, which
            // is then clamped between 0 and _distance.
            float position = horizontal ? -contentPosition.X : -contentPosition.Y;
            position *= _factor;
            position = MathHelper.Clamp(position, 0, _distance);

            TransformModel.Position = horizontal ? new Vector2D(position, 0.0f) : new Vector2D(0.0f, position);
        }

        protected override void DrawSelf(GameTime time, Batcher batcher)
        {
            // The renderer is resized to the bounding rect on every draw, before it is drawn at
            // the world position.
            SpriteRenderer.Size = BoundingRect.Size;
            SpriteRenderer.Draw(TransformModel.worldPosition, TransformModel.origin, TransformModel.worldTransform, TransformModel.worldColor, batcher.UseQuadBatcher());
        }
    }
}
