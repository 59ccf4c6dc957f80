/*
 * Exposes a MaskModel's geometry through the property map under Mask-prefixed names and puts that
 * mask into the custom models this node passes on. In ProcessCustomModels the mask's world
 * parameters are computed from the node's TransformModel. The incoming models are then copied into
 * a collection the node owns, and the mask is placed in effect slot 1 of that copy. The mask is
 * marked dirty on initialization and on every activity change.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics.States;
using Pulse.Renderers;

namespace Pulse.Scene
{
	public class MaskModelNode : Node
	{
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());
		private readonly ModelCollection _customModels;
		public readonly MaskModel MaskModel;

		public MaskModelNode(Game game, IContentManager manager)
			: base(game, manager)
		{
			_customModels = new ModelCollection();
			MaskModel = new MaskModel();
		}

		//PropertyMap
		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected new static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<MaskModelNode, float>("MaskAngle",
				(o, v) => o.MaskModel.Angle = v,
				o => o.MaskModel.Angle, 0f);

			map.Register<MaskModelNode, Vector2D>("MaskOrigin",
				(o, v) => o.MaskModel.Origin = v,
				o => o.MaskModel.origin, Vector2D.Zero);

			map.Register<MaskModelNode, Vector2D>("MaskPosition",
				(o, v) => o.MaskModel.Position = v,
				o => o.MaskModel.position, Vector2D.Zero);

			map.Register<MaskModelNode, Vector2D>("MaskSkew",
				(o, v) => o.MaskModel.Skew = v,
				o => o.MaskModel.skew, Vector2D.Zero);

			map.Register<MaskModelNode, Size>("MaskSize",
				(o, v) => o.MaskModel.Size = v,
				o => o.MaskModel.Size);

			map.Register<MaskModelNode, Vector2D>("MaskScale",
				(o, v) => o.MaskModel.Scale = v,
				o => o.MaskModel.scale, Vector2D.One);

			map.Register<MaskModelNode, Rectangle>("MaskSourceFrame",
				(o, v) => o.MaskModel.SourceFrame = v,
				o => o.MaskModel.SourceFrame);

			map.Register<MaskModelNode, StretchMode>("StretchMode",
				(o, v) => o.MaskModel.StretchMode = v,
				o => o.MaskModel.StretchMode, StretchMode.None);

			return Node.RegisterProperties(map);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			MaskModel.Dirty = true;
		}

		protected override void OnActiveChanged()
		{
			MaskModel.Dirty = true;
			base.OnActiveChanged();
		}

		protected override ModelCollection ProcessCustomModels(ModelCollection customModels)
		{
			MaskModel.CalculateWorldParams(TransformModel);
			// Copying leaves the caller's collection unchanged; this one instance is overwritten
			// and returned on every call.
			_customModels.CopyFrom(customModels);
			_customModels.SetEffectModel(1, MaskModel);

			return _customModels;
		}
	}
}
