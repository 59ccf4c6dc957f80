/*
 * Renders a node's children into its own offscreen render target instead of the batch it is drawn
 * in. Width, Height and Premultiplied must be set before initialization, because OnInitialize
 * creates the target from them and nothing later resizes it. Each Update computes this node's
 * world parameters, updates the children with an identity transform and adds the node to
 * Game.RenderTargetPass. Render then binds the target, clears it, pushes this node's states and
 * draws the children into it. Deinitialization disposes the target and removes the node from that
 * pass.
 */
using System.Drawing;

namespace Pulse.Scene
{
	public class RenderTargetNode : Node, IRenderable
	{
		/// <summary>
		/// Built once for the type: RegisterProperties adds this class's four properties, then
		/// chains to Node.RegisterProperties for the inherited ones.
		/// </summary>
		public static readonly Pulse.Components.PropertyMap PropertyMap = RegisterProperties(new Pulse.Components.PropertyMap());

		private readonly Pulse.Graphics.Batching.Batcher _batcher;
		private Pulse.Graphics.RenderTarget2D _renderTarget;
		private System.Drawing.Rectangle _coordinateSystem;

		public Size Size;
		public bool Premultiplied;
		/// <summary>
		/// Read only when the target is created in OnInitialize, so changing Width or Height
		/// afterwards leaves the existing target's size as it was.
		/// </summary>
		public int Width;
		public int Height;

		public RenderTargetNode(Game game, Pulse.Content.IContentManager manager)
			: base(game, manager)
		{
			Premultiplied = true;

			_batcher = RenderSupport.Batcher;

			// Keeps the default projection until CoordinateSystem is assigned, which replaces it.
			ProjectionState = RenderSupport.DefaultProjectionState;
			RasterizerState = RenderSupport.RasterizerStatesManager.ScissorDisableViewPortDisable;
		}

		public override Pulse.Components.PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected static Pulse.Components.PropertyMap RegisterProperties(Pulse.Components.PropertyMap map)
		{
			// Goes through the CoordinateSystem property rather than the field, so a value set
			// through the map also rebuilds the projection state.
			map.Register<RenderTargetNode, System.Drawing.Rectangle>("CoordinateSystem",
				(o, v) => o.CoordinateSystem = v,
				o => o.CoordinateSystem,
				default(System.Drawing.Rectangle));

			map.Register<RenderTargetNode, int>("Width",
				(o, v) => o.Width = v,
				o => o.Width,
				default(int));

			map.Register<RenderTargetNode, int>("Height",
				(o, v) => o.Height = v,
				o => o.Height,
				default(int));

			map.Register<RenderTargetNode, bool>("Premultiplied",
				(o, v) => o.Premultiplied = v,
				o => o.Premultiplied,
				true);

			return Node.RegisterProperties(map);
		}

		public Pulse.Graphics.RenderTarget2D RenderTarget
		{
			get { return _renderTarget; }
		}

		public System.Drawing.Rectangle CoordinateSystem
		{
			get { return _coordinateSystem; }
			set
			{
				// Each assignment creates a new two-dimensional projection spanning the
				// rectangle's X, Y, Width and Height; for example (0, 0, 256, 128) maps drawing
				// onto a 256 by 128 area starting at the origin.
				ProjectionState = GraphicsDevice.CreateState<Pulse.Graphics.States.ProjectionState>(
					Pulse.Graphics.States.ProjectionDescription.TwoDimensional(value.X,
						value.Y,
						value.Width,
						value.Height
					)
				);

				_coordinateSystem = value;
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			ContextMarshaller.Marshal(Game, () =>
				{
					_renderTarget = GraphicsDevice.CreateRenderTarget<Pulse.Graphics.RenderTarget2D>(Width, Height, Premultiplied);
				});
		}

		protected override void OnDeinitialize()
		{
			base.OnDeinitialize();

			_renderTarget.Dispose();

			Game.RenderTargetPass.Remove(this);
		}

		public override void Update(GameTime time, TransformModel transform, ModelCollection customModels)
		{
			// Uses ParentTransformModel when one is set, and otherwise the transform passed in by
			// the caller.
			TransformModel.CalculateWorldParams(ParentTransformModel ?? transform);

			if (Pulser != null)
			{
				Pulser.TimeScale = TransformModel.worldTimeScale;
				Game.PulserPass.Add(Pulser);
			}

			ProcessedCustomModels = ProcessCustomModels(customModels);

			var collection = UpdateableCollection.Components;
			var list = collection.Collection;
			for (int i = 0; i < collection.Count; ++i)
			{
				// Children get the identity transform and no custom models, so they are placed in
				// the target's own space and do not inherit this node's world transform.
				list[i].Update(time, Pulse.Scene.TransformModel.Identity, null);
			}

			Game.RenderTargetPass.Add(this);
		}

		public void Render(GameTime time)
		{
			GraphicsDevice.SetRenderTarget(_renderTarget);
			// Clearing to transparent keeps the previous frame's contents out of the target.
			GraphicsDevice.Clear(Color.Transparent);

			_batcher.Begin();

			_batcher.PushStates(
				BlendState,
				SamplerState,
				RasterizerState,
				StencilState,
				ProjectionState,
				Effect
			);

			// Calls base.Draw because this class's own Draw override is empty.
			base.Draw(time, _batcher);

			_batcher.End();

			// Setting null rebinds the default target so later drawing no longer goes into this
			// node's target.
			GraphicsDevice.SetRenderTarget(null);
		}

		/// <summary>
		/// Empty so that nothing, children included, is drawn into the parent's batch; the children
		/// reach the screen only through the render target.
		/// </summary>
		public override void Draw(GameTime time, Pulse.Graphics.Batching.Batcher batcher)
		{
		}
	}
}
