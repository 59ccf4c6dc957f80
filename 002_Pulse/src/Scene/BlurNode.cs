/*
 * Draws this node's content into an off-screen render target, blurs it, and shows the result as a
 * textured quad in the parent scene. Update computes the node's world transform, updates the
 * children with an identity transform, and queues the node on Game.RenderTargetPass. Render draws
 * the content into _renderTarget1 under the CoordinateSystem projection. When both radii are
 * non-zero, Render also runs a vertical blur into _renderTarget2. Render leaves _currentTarget and
 * _currentEffect set, and Draw then shows that texture through that effect. The targets are sized
 * from TargetSize in OnInitialize, so TargetSize and Premultiplied must be set before
 * initialization.
 */
using System;
using Pulse.Content;
using Pulse.Components;
using Pulse.Graphics;
using Pulse.Graphics.States;
using Pulse.Graphics.Batching;
using Pulse.Renderers;

namespace Pulse.Scene
{
    public class BlurNode : Node, IRenderable
    {
        /// <summary>
        /// Built once by RegisterProperties and shared by every instance through GetPropertyMap.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        private readonly Batcher _batcher;
        private readonly TextureRenderer _textureRenderer;
        private readonly Blur _blur;
        private readonly RasterizerState _rasterizerState;
        /// <summary>
        /// These keep the blur extent as requested; the integer radius and float multiplier
        /// actually used are derived from them by the BlurWidth and BlurHeight setters.
        /// </summary>
        private float _blurWidth, _blurHeight;
        private RenderTarget2D _renderTarget1, _renderTarget2, _currentTarget;
        /// <summary>
        /// When null, Draw shows _currentTarget without any blur.
        /// </summary>
        private Effect _currentEffect;
        /// <summary>
        /// _projectionState1 maps CoordinateSystem onto the first target, while _projectionState2
        /// maps the target's own pixel space for the vertical pass.
        /// </summary>
        private ProjectionState _projectionState1, _projectionState2;
        private Size _targetSize;
        private Rectangle _coordinateSystem;

        public int VerticalRadius;
        public float VerticalMultiplier;
        public int HorizontalRadius;
        public float HorizontalMultiplier;
        public bool Premultiplied;
        public Size Size;
        public StretchMode StretchMode;
        public StretchDirection StretchDirection;

        public BlurNode(Game game, IContentManager manager) : base(game, manager)
        {
            Premultiplied = true;
            _rasterizerState = RenderSupport.RasterizerStatesManager.ScissorDisableViewPortDisable;
            _blur = new Blur(RenderSupport);
            _textureRenderer = new TextureRenderer();
            _batcher = RenderSupport.Batcher;
            VerticalRadius = 0;
            VerticalMultiplier = 1.0f;
            HorizontalRadius = 0;
            HorizontalMultiplier = 1.0f;
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        /// <summary>
        /// Each entry pairs a name with a setter and a getter, and some also pass a default value.
        /// BlurWidth and BlurHeight go through their property setters so the radius and multiplier
        /// are recomputed. Node's registrations are added last.
        /// </summary>
        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<BlurNode, Rectangle>("CoordinateSystem", (o, v) => o.CoordinateSystem = v, o => o.CoordinateSystem);
            map.Register<BlurNode, Size>("TargetSize", (o, v) => o.TargetSize = v, o => o.TargetSize);
            map.Register<BlurNode, bool>("Premultiplied", (o, v) => o.Premultiplied = v, o => o.Premultiplied, true);
            map.Register<BlurNode, StretchMode>("StretchMode", (o, v) => o.StretchMode = v, o => o.StretchMode, StretchMode.None);
            map.Register<BlurNode, StretchDirection>("StretchDirection", (o, v) => o.StretchDirection = v, o => o.StretchDirection, StretchDirection.Both);
            map.Register<BlurNode, Size>("Size", (o, v) => o.Size = v, o => o.Size);
            map.Register<BlurNode, float>("BlurWidth", (o, v) => o.BlurWidth = v, o => o._blurWidth);
            map.Register<BlurNode, float>("BlurHeight", (o, v) => o.BlurHeight = v, o => o._blurHeight);
            map.Register<BlurNode, float>("HorizontalMultiplier", (o, v) => o.HorizontalMultiplier = v, o => o.HorizontalMultiplier);
            map.Register<BlurNode, float>("VerticalMultiplier", (o, v) => o.VerticalMultiplier = v, o => o.VerticalMultiplier);
            map.Register<BlurNode, int>("HorizontalRadius", (o, v) => o.HorizontalRadius = v, o => o.HorizontalRadius);
            map.Register<BlurNode, int>("VerticalRadius", (o, v) => o.VerticalRadius = v, o => o.VerticalRadius);
            return Node.RegisterProperties(map);
        }

        /// <summary>
        /// Splits the width into an integer radius and a scale. For example, 2.5 at or below
        /// MaxBlurRadius gives radius 3 and multiplier 2.5/3 ≈ 0.83. A value of twice MaxBlurRadius
        /// gives radius MaxBlurRadius and multiplier 2. A value of 0 gives radius 0, so Render
        /// skips the horizontal pass.
        /// </summary>
        public float BlurWidth
        {
            get { return _blurWidth; }
            set
            {
                _blurWidth = value;
                if (value > _blur.MaxBlurRadius)
                {
                    HorizontalRadius = _blur.MaxBlurRadius;
                    HorizontalMultiplier = value / _blur.MaxBlurRadius;
                }
                else
                {
                    HorizontalRadius = (int)(Math.Ceiling(value));
                    HorizontalMultiplier = value / HorizontalRadius;
                }
            }
        }

        /// <summary>
        /// Same split as BlurWidth, applied to the vertical radius and multiplier.
        /// </summary>
        public float BlurHeight
        {
            get { return _blurHeight; }
            set
            {
                _blurHeight = value;
                if (value > _blur.MaxBlurRadius)
                {
                    VerticalRadius = _blur.MaxBlurRadius;
                    VerticalMultiplier = value / _blur.MaxBlurRadius;
                }
                else
                {
                    VerticalRadius = (int)(Math.Ceiling(value));
                    VerticalMultiplier = value / VerticalRadius;
                }
            }
        }

        public Rectangle CoordinateSystem
        {
            get
            {
                return _coordinateSystem;
            }
            set
            {
                // The rectangle chosen here is stretched over the whole first target when the
                // content is drawn in Render.
                _projectionState1 = GraphicsDevice.CreateState<ProjectionState>(
                                    ProjectionDescription.TwoDimensional(value.X, value.Y, value.Width, value.Height)
                                );
                _coordinateSystem = value;
            }
        }

        public Size TargetSize
        {
            get
            {
                return _targetSize;
            }
            set
            {
                // The render targets are created only in OnInitialize, so changing this value
                // later changes the projection but not the size of the targets.
                _projectionState2 = GraphicsDevice.CreateState<ProjectionState>(
                                    ProjectionDescription.TwoDimensional(0, 0, value.Width, value.Height)
                                );
                _targetSize = value;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            ContextMarshaller.Marshal(Game, () =>
            {
                // Both targets share TargetSize and the Premultiplied flag, which is why they must
                // be set before initialization.
                _renderTarget1 = GraphicsDevice.CreateRenderTarget<RenderTarget2D>(_targetSize.Width, _targetSize.Height, Premultiplied);
                _renderTarget2 = GraphicsDevice.CreateRenderTarget<RenderTarget2D>(_targetSize.Width, _targetSize.Height, Premultiplied);
            });
        }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();
            _renderTarget1.Dispose();
            _renderTarget2.Dispose();
            // Removing the node from the pass stops Render from being queued against the disposed
            // targets.
            Game.RenderTargetPass.Remove(this);
        }

        public override void Update(GameTime time, TransformModel transform, ModelCollection customModels)
        {
            // Uses ParentTransformModel when it is set, and falls back to the supplied transform
            // otherwise.
            TransformModel.CalculateWorldParams(ParentTransformModel ?? transform);
            if (Pulser != null)
            {
                Pulser.TimeScale = TransformModel.worldTimeScale;
                Game.PulserPass.Add(Pulser);
            }
            ProcessedCustomModels = ProcessCustomModels(customModels);
            var components = UpdateableCollection.Components;
            var childCollection = components.Collection;
            for (var i = 0; i < components.Count; i++)
            {
                // Children get the identity transform and no custom models, so their positions
                // stay in CoordinateSystem space. This node's world transform is applied only when
                // Draw places the blurred texture.
                childCollection[i].Update(time, TransformModel.Identity, null);
            }
            // The node is queued again on every update, so it is re-rendered each frame it is
            // updated.
            Game.RenderTargetPass.Add(this);
        }

        public void Render(GameTime time)
        {
            GraphicsDevice.SetRenderTarget(_renderTarget1);
            // Clearing to transparent keeps the previous frame's content out of the blur input.
            GraphicsDevice.Clear(Color.Transparent);
            
            _batcher.Begin();
            _batcher.PushStates(null, null, _rasterizerState, null, _projectionState1, null);
            base.Draw(time, _batcher);
            _batcher.End();

            // Stays null when both radii are 0, so the content is shown unblurred.
            _currentEffect = null;

            // With both axes, the vertical pass is done here into the second target. The
            // horizontal pass is left as the effect applied while Draw puts the texture on screen,
            // so two targets are enough.
            if (VerticalRadius != 0 && HorizontalRadius != 0)
            {
                GraphicsDevice.SetRenderTarget(_renderTarget2);
                GraphicsDevice.Clear(Color.Transparent);

                _blur.Mode = BlurMode.Vertical;
                _blur.Radius = VerticalRadius;
                _blur.RadiusMultiplier = VerticalMultiplier;

                _batcher.Begin();
                _batcher.PushStates(null, null, _rasterizerState, null, _projectionState2, _blur);
                // No stretch, a zero position and the identity transform copy the first target
                // pixel for pixel under _projectionState2.
                _textureRenderer.StretchMode = StretchMode.None;
                _textureRenderer.Texture = _renderTarget1;
                _textureRenderer.Draw(Vector2D.Zero, Vector2D.Zero, Matrix2D.Identity, Color.White, _batcher.UseQuadBatcher());
                _batcher.End();

                // Draw will show the vertically blurred texture through the horizontal blur set up
                // below.
                _currentTarget = _renderTarget2;
                _currentEffect = _blur;
                _blur.Mode = BlurMode.Horizontal;
                _blur.Radius = HorizontalRadius;
                _blur.RadiusMultiplier = HorizontalMultiplier;
            }
            else
            {
                // With at most one axis, the first target is shown directly, and the effect is set
                // to whichever axis is non-zero, or left null if neither is.
                _currentTarget = _renderTarget1;

                if (HorizontalRadius != 0)
                {
                    _currentEffect = _blur;
                    _blur.Mode = BlurMode.Horizontal;
                    _blur.Radius = HorizontalRadius;
                    _blur.RadiusMultiplier = HorizontalMultiplier;
                }
                else if (VerticalRadius != 0)
                {
                    _currentEffect = _blur;
                    _blur.Mode = BlurMode.Vertical;
                    _blur.Radius = VerticalRadius;
                    _blur.RadiusMultiplier = VerticalMultiplier;
                }
            }
            // Restores the default target so later drawing is not sent into an off-screen target.
            GraphicsDevice.SetRenderTarget(null);
        }

        public override void Draw(GameTime time, Batcher batcher)
        {
            // Uses the node's own states plus the effect chosen by Render, so Draw shows whatever
            // the latest Render left.
            batcher.PushStates(BlendState, SamplerState, RasterizerState, StencilState, ProjectionState, _currentEffect);
            _textureRenderer.Texture = _currentTarget;
            _textureRenderer.StretchMode = StretchMode;
            _textureRenderer.StretchDirection = StretchDirection;
            _textureRenderer.Size = Size;
            _textureRenderer.Draw(TransformModel.worldPosition, TransformModel.origin, TransformModel.worldTransform, TransformModel.worldColor, batcher.UseQuadBatcher());
            // Popping restores the batcher states pushed above, so siblings drawn afterwards are
            // not affected.
            batcher.PopStates();
        }
    }
}
