/*
 * Renders a node's children into an offscreen texture and draws that texture with a blurred,
 * tinted copy blended over it as a glow. Update computes the world transform, updates the children
 * with an identity transform and adds the node to Game.RenderTargetPass. Render draws the children
 * into _renderTarget1, scales that into the blur-sized _renderTarget2, blurs vertically into
 * _renderTarget3 and horizontally back into _renderTarget2, then gives _renderTarget2 to
 * _multiTexture. Draw puts _renderTarget1 on screen at the node's world transform, with
 * _multiTexture as the effect. TargetSize and BlurTargetSize must be set before OnInitialize,
 * because that is the only place the targets are created.
 */
using System;

using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;
using Pulse.Renderers;

namespace Pulse.Scene
{
	public class GlowNode : Node, IRenderable
	{
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());
		private readonly Batcher _batcher;
		private readonly TextureRenderer _textureRenderer;
		private readonly Blur _blur;
		private readonly MultiTexture _multiTexture;

		private readonly RasterizerState _rasterizerState;

		/// <summary>
		/// Holds the last GlowWidth given; Render reads only the Radius and Multiplier derived from
		/// it.
		/// </summary>
		private float _glowWidth;

		/// <summary>
		/// Full-size children content at TargetSize, drawn with the CoordinateSystem projection.
		/// </summary>
		private RenderTarget2D _renderTarget1;
		/// <summary>
		/// Holds the scaled copy of _renderTarget1 first, then the finished two-pass blur that Draw
		/// blends in.
		/// </summary>
		private RenderTarget2D _renderTarget2;
		/// <summary>
		/// Holds the vertical blur result between the two blur passes.
		/// </summary>
		private RenderTarget2D _renderTarget3;

		/// <summary>
		/// Built from CoordinateSystem; used only for drawing the children into _renderTarget1.
		/// </summary>
		private ProjectionState _projectionState1;
		/// <summary>
		/// Spans 0,0 to BlurTargetSize; used for every pass into the blur-sized targets.
		/// </summary>
		private ProjectionState _projectionState2;

		private Rectangle _coordinateSystem;
		private Size _blurTargetSize;

		public Color GlowColor;

		public int Radius;
		public float Multiplier;

		public float AlphaMultiplier;

		public bool Premultiplied;

		public Size TargetSize;
		public Size Size;

		public StretchMode StretchMode;
		public StretchDirection StretchDirection;

		public GlowNode(Game game, IContentManager manager)
			: base(game, manager)
		{
			Premultiplied = true;

			_rasterizerState = RenderSupport.RasterizerStatesManager.ScissorDisableViewPortDisable;
			_blur = new Blur(RenderSupport);
			_multiTexture = new MultiTexture(RenderSupport);
			_textureRenderer = new TextureRenderer();
			_batcher = RenderSupport.Batcher;

			Radius = 1;
			Multiplier = 1;

			GlowColor = Color.White;
		}

		//PropertyMap
		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected new static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<GlowNode, Rectangle>("CoordinateSystem",
				(o, v) => o.CoordinateSystem = v,
				o => o.CoordinateSystem);

			map.Register<GlowNode, bool>("Premultiplied",
				(o, v) => o.Premultiplied = v,
				o => o.Premultiplied, true);

			map.Register<GlowNode, StretchMode>("StretchMode",
				(o, v) => o.StretchMode = v,
				o => o.StretchMode, StretchMode.None);

			map.Register<GlowNode, StretchDirection>("StretchDirection",
				(o, v) => o.StretchDirection = v,
				o => o.StretchDirection, StretchDirection.Both);

			map.Register<GlowNode, Size>("Size",
				(o, v) => o.Size = v,
				o => o.Size);

			map.Register<GlowNode, Color>("GlowColor",
				(o, v) => o.GlowColor = v,
				o => o.GlowColor, Color.White);

			map.Register<GlowNode, int>("Radius",
				(o, v) => o.Radius = v,
				o => o.Radius);

			map.Register<GlowNode, float>("Multiplier",
				(o, v) => o.Multiplier = v,
				o => o.Multiplier);

			map.Register<GlowNode, float>("GlowWidth",
				(o, v) => o.GlowWidth = v,
				o => o._glowWidth);

			map.Register<GlowNode, float>("AlphaMultiplier",
				(o, v) => o.AlphaMultiplier = v,
				o => o.AlphaMultiplier);

			map.Register<GlowNode, Size>("TargetSize",
				(o, v) => o.TargetSize = v,
				o => o.TargetSize);

			map.Register<GlowNode, Size>("BlurTargetSize",
				(o, v) => o.BlurTargetSize = v,
				o => o.BlurTargetSize);

			return Node.RegisterProperties(map);
		}

		//Properties
		public float GlowWidth
		{
			get
			{
				return _glowWidth;
			}

			set
			{
				_glowWidth = value;

				// Splits the width into an integer radius and a scale. If MaxBlurRadius were 8, a
				// width of 20 gives Radius 8 and Multiplier 2.5. A width of 2.5 gives Radius 3 and
				// Multiplier about 0.833.
				if (value > _blur.MaxBlurRadius)
				{
					Radius = _blur.MaxBlurRadius;
					Multiplier = value / _blur.MaxBlurRadius;
				}
				else
				{
					Radius = (int)Math.Ceiling((double)value);
					Multiplier = value / Radius;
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
				// The projection is rebuilt on every set, so the rectangle takes effect at the
				// next Render.
				_projectionState1 = GraphicsDevice.CreateState<ProjectionState>(ProjectionDescription.TwoDimensional(value.X, value.Y, value.Width, value.Height));
				_coordinateSystem = value;
			}
		}

		public Size BlurTargetSize
		{
			get
			{
				return _blurTargetSize;
			}

			set
			{
				// Only the projection is rebuilt here; the blur targets keep the size they had at
				// OnInitialize.
				_projectionState2 = GraphicsDevice.CreateState<ProjectionState>(ProjectionDescription.TwoDimensional(0, 0, value.Width, value.Height));
				_blurTargetSize = value;
			}
		}

		//Initialization
		protected override void OnInitialize()
		{
			base.OnInitialize();
			// All three targets are sized once here from TargetSize and _blurTargetSize and share
			// the Premultiplied setting.
			ContextMarshaller.Marshal(Game, () =>
			{
				// Configure RenderTargets
				_renderTarget1 = GraphicsDevice.CreateRenderTarget<RenderTarget2D>(TargetSize.Width, TargetSize.Height, Premultiplied);
				_renderTarget2 = GraphicsDevice.CreateRenderTarget<RenderTarget2D>(_blurTargetSize.Width, _blurTargetSize.Height, Premultiplied);
				_renderTarget3 = GraphicsDevice.CreateRenderTarget<RenderTarget2D>(_blurTargetSize.Width, _blurTargetSize.Height, Premultiplied);
			});
		}

		protected override void OnDeinitialize()
		{
			base.OnDeinitialize();

			_renderTarget1.Dispose();
			_renderTarget2.Dispose();
			_renderTarget3.Dispose();

			// Undoes the registration that Update repeats every frame.
			Game.RenderTargetPass.Remove(this);
		}

		//Updating and Rendering
		public override void Update(GameTime time, TransformModel transform, ModelCollection customModels)
		{
			// A ParentTransformModel, when set, takes precedence over the transform passed in.
			TransformModel.CalculateWorldParams(ParentTransformModel ?? transform);

			if (Pulser != null)
			{
				Pulser.TimeScale = TransformModel.worldTimeScale;
				Game.PulserPass.Add(Pulser);
			}

			ProcessedCustomModels = ProcessCustomModels(customModels);

			var comps = UpdateableCollection.Components;
			var childs = comps.Collection;

			for (int i = 0; i < comps.Count; ++i)
			{
				// Children get the identity transform and no custom models, so they are laid out
				// in the offscreen CoordinateSystem space; the node's own transform is applied
				// once, in Draw.
				childs[i].Update(time, TransformModel.Identity, null);
			}

			Game.RenderTargetPass.Add(this);
		}

		public void Render(GameTime time)
		{
			//Render Texture
			GraphicsDevice.SetRenderTarget(_renderTarget1);

			GraphicsDevice.Clear(Color.Transparent);

			_batcher.Begin();
			_batcher.PushStates(null, null, _rasterizerState, null, _projectionState1, null);

			base.Draw(time, _batcher);

			_batcher.End();

			GraphicsDevice.SetRenderTarget(_renderTarget2);

			GraphicsDevice.Clear(Color.Transparent);

			// Fill stretches the whole content to the blur target size, so the blur works on a
			// rescaled copy.
			_textureRenderer.Texture = _renderTarget1;
			_textureRenderer.StretchMode = StretchMode.Fill;
			_textureRenderer.Size = _blurTargetSize;

			_batcher.Begin();
			_batcher.PushStates(null, null, _rasterizerState, null, _projectionState2, null);

			_textureRenderer.Draw(Vector2D.Zero, Vector2D.Zero, Matrix2D.Identity, Color.White, _batcher.UseQuadBatcher());

			_batcher.End();

			//Vblur
			GraphicsDevice.SetRenderTarget(_renderTarget3);

			GraphicsDevice.Clear(Color.Transparent);

			Effect eff = null;

			// With a Radius of zero or less no effect is set, and each pass becomes a plain copy.
			if (Radius > 0)
			{
				_blur.Mode = BlurMode.Vertical;
				// The first pass keeps the source colors with alpha scale 1, so it only spreads
				// the content.
				_blur.Function = TextureFunction.Keep;
				_blur.Radius = Radius;
				_blur.RadiusMultiplier = Multiplier;
				_blur.AlphaMultiplier = 1;

				eff = _blur;
			}

			//Render Texture
			_batcher.Begin();
			_batcher.PushStates(null, null, _rasterizerState, null, _projectionState2, eff);

			_textureRenderer.StretchMode = StretchMode.None;
			_textureRenderer.Texture = _renderTarget2;

			_textureRenderer.Draw(Vector2D.Zero, Vector2D.Zero, Matrix2D.Identity, Color.White, _batcher.UseQuadBatcher());

			_batcher.End();

			//Hblur
			GraphicsDevice.SetRenderTarget(_renderTarget2);

			// _renderTarget2 can be cleared and reused here because its contents were already
			// blurred into _renderTarget3.
			GraphicsDevice.Clear(Color.Transparent);

			eff = null;

			if (Radius > 0)
			{
				// Only this second pass applies GlowColor, Replace and AlphaMultiplier, so the
				// tint and alpha scaling happen once, after both directions.
				_blur.Color = GlowColor;
				_blur.Function = TextureFunction.Replace;

				_blur.AlphaMultiplier = AlphaMultiplier;

				_blur.Mode = BlurMode.Horizontal;
				_blur.Radius = Radius;
				_blur.RadiusMultiplier = Multiplier;

				eff = _blur;
			}

			//Render Texture
			_batcher.Begin();
			_batcher.PushStates(null, null, _rasterizerState, null, _projectionState2, eff);

			_textureRenderer.StretchMode = StretchMode.None;
			_textureRenderer.Texture = _renderTarget3;

			_textureRenderer.Draw(Vector2D.Zero, Vector2D.Zero, Matrix2D.Identity, Color.White, _batcher.UseQuadBatcher());

			_batcher.End();

			//Multi texture
			_multiTexture.SecondTexture = _renderTarget2;
			// Draw samples this second texture, so the glow it shows is the one from the latest
			// Render.
			_multiTexture.SecondTextureFunction = TextureFunction.Blend;

			// Puts the default target back so that later drawing no longer goes into the glow
			// targets.
			GraphicsDevice.SetRenderTarget(null);
		}

		public override void Draw(GameTime time, Batcher batcher)
		{
			// Pushes the node's own states with _multiTexture as the effect, which blends the
			// blurred glow over _renderTarget1.
			batcher.PushStates(BlendState, SamplerState, RasterizerState, StencilState, ProjectionState, _multiTexture);
			_textureRenderer.Texture = _renderTarget1;
			// Render changes Texture, StretchMode and Size on the shared renderer, so all of them
			// are set again before each draw.
			_textureRenderer.StretchMode = StretchMode;
			_textureRenderer.StretchDirection = StretchDirection;
			_textureRenderer.Size = Size;

			_textureRenderer.Draw(TransformModel.worldPosition,
						  TransformModel.origin,
						  TransformModel.worldTransform,
						  TransformModel.worldColor,
						  batcher.UseQuadBatcher());

			batcher.PopStates();
		}
	}
}
