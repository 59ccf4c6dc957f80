/*
 * Places its children at an edge or the center of the screen by handing them its own
 * TransformModel in place of the parent's. The screen rectangle comes from the default
 * projection's parallel projection. Setting either alignment marks that model dirty. Update
 * recomputes the position when the model or the parent's world state is dirty, copies the parent's
 * other world values and passes the model to base.Update. An axis aligned to None keeps the
 * parent's world coordinate on that axis.
 */
using Pulse.Renderers;

namespace Pulse.Scene
{
	public class ScreenAlignmentNode : Node
	{
		public static readonly Pulse.Components.PropertyMap PropertyMap = RegisterProperties(new Pulse.Components.PropertyMap());

		readonly TransformModel _model;
		HAlignment _hAlignment;
		VAlignment _vAlignment;

		public ScreenAlignmentNode(Game game, Pulse.Content.IContentManager manager)
			: base(game, manager)
		{
			_model = new TransformModel();
			// The starting position uses the alignment fields' initial values against the identity
			// transform, so the model holds a position before the first Update.
			_model.worldPosition = CalculateAlignment(RenderSupport.DefaultProjectionState.Description.ParallelProjection, TransformModel.Identity);
		}

		public override Pulse.Components.PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected static Pulse.Components.PropertyMap RegisterProperties(Pulse.Components.PropertyMap map)
		{
			map.Register<ScreenAlignmentNode, HAlignment>("HAlignment",
				(o, v) => o.HAlignment = v,
				o => o._hAlignment,
				HAlignment.None);

			map.Register<ScreenAlignmentNode, VAlignment>("VAlignment",
				(o, v) => o.VAlignment = v,
				o => o._vAlignment,
				VAlignment.None);

			// HAlignment2 and VAlignment2 expose the same alignments as integers, cast to and from
			// the enums; they also go through the setters, so they mark the model dirty too.
			map.Register<ScreenAlignmentNode, int>("HAlignment2",
				(o, v) => o.HAlignment = (HAlignment)v,
				o => (int)o._hAlignment,
				(int) HAlignment.None);

			map.Register<ScreenAlignmentNode, int>("VAlignment2",
				(o, v) => o.VAlignment = (VAlignment)v,
				o => (int)o._vAlignment,
				(int) VAlignment.None);

			return Node.RegisterProperties(map);
		}

		public HAlignment HAlignment
		{
			get { return _hAlignment; }
			set
			{
				_hAlignment = value;

				// Marks the model dirty so the next Update recomputes the aligned position.
				_model.Dirty |= Pulse.Scene.TransformModel.DirtyFlags.General;
			}
		}

		public VAlignment VAlignment
		{
			get { return _vAlignment; }
			set
			{
				_vAlignment = value;

				_model.Dirty |= Pulse.Scene.TransformModel.DirtyFlags.General;
			}
		}

		private Vector2D CalculateAlignment(RectangleF coordSystem,
			TransformModel parentModel)
		{
			var x = 0.0f;
			var y = 0.0f;

			// Any value matched by no case leaves y at 0.
			switch (VAlignment)
			{
				case VAlignment.Top:
					y = coordSystem.Y;
					break;

				case VAlignment.Center:
					// Halves the height as an integer, dropping any fraction: with Y = 0 and a
					// height of 481, y becomes 240.
					y = coordSystem.Y + ((int) coordSystem.Height >> 1);
					break;

				case VAlignment.Bottom:
					// Subtracts 1 so the result lands on the last row inside the rectangle: with Y
					// = 0 and a height of 480, y becomes 479.
					y = coordSystem.Y + coordSystem.Height - 1;
					break;

				case VAlignment.None:
					y = parentModel.worldPosition.Y;
					break;
			}

			switch (HAlignment)
			{
				case HAlignment.Left:
					x = coordSystem.X;
					break;

				case HAlignment.Center:
					x = coordSystem.X + ((int) coordSystem.Width >> 1);
					break;

				case HAlignment.Right:
					x = coordSystem.X + coordSystem.Width - 1;
					break;

				case HAlignment.None:
					x = parentModel.worldPosition.X;
					break;
			}

			return new Vector2D(x, y);
		}

		public override void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
		{
			// Combines the model's own dirty flags with the parent's world flags. Dirty is cleared
			// after the recompute, so later frames recompute only when the parent changes or an
			// alignment is set again.
			_model.WorldDirty = (byte) (_model.Dirty | transformModel.WorldDirty);
			if (_model.WorldDirty != Pulse.Scene.TransformModel.DirtyFlags.None)
			{
				_model.worldTimeScale = transformModel.worldTimeScale;
				_model.worldColor = transformModel.worldColor;
				_model.worldTransform = transformModel.worldTransform;
				_model.origin = transformModel.origin;
				_model.worldPosition = CalculateAlignment(RenderSupport.DefaultProjectionState.Description.ParallelProjection,
					transformModel);

				_model.Dirty = Pulse.Scene.TransformModel.DirtyFlags.None;
			}

			// Children receive this node's model, not the parent's transform.
			base.Update(time, _model, customModels);
		}
	}
}
