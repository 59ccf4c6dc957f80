/*
 * Node that applies color correction to its subtree. Five named properties are registered on
 * ColorCorrectionModel, chained to the Node properties. While custom models are processed for the
 * hierarchy, it combines its own parameters with the nearest color correction model above it. It
 * then passes the combined model down in place of that one.
 */
using JetBrains.Annotations;
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics.Batching;

namespace Pulse.Scene
{
	[PublicAPI]
	public class ColorCorrectionNode : Node
	{
		private readonly ModelCollection _customModels;
		public readonly ColorCorrectionModel ColorCorrectionModel;

		public ColorCorrectionNode(Game game, IContentManager manager) : base(game, manager)
		{
			ColorCorrectionModel = new ColorCorrectionModel();
			_customModels = new ModelCollection();
		}
		
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			// Setters go through the model's properties and getters read its lowercase fields. The
			// defaults are 0 for brightness and hue and 1 for contrast and saturation.
			map.Register<ColorCorrectionNode, float>("Brightness",
			             (o, v) => o.ColorCorrectionModel.Brightness = v, 
			             o => o.ColorCorrectionModel.brightness, 
			             0.0f);
			
			map.Register<ColorCorrectionNode, ColorF>("ColorOffset", 
			             (o, v) => o.ColorCorrectionModel.ColorOffset = v, 
			             o => o.ColorCorrectionModel.colorOffset, 
			             default(ColorF));

			map.Register<ColorCorrectionNode, float>("Contrast", 
			             (o, v) => o.ColorCorrectionModel.Contrast = v, 
			             o => o.ColorCorrectionModel.contrast, 
			             1.0f);

			map.Register<ColorCorrectionNode, float>("Saturation", 
			             (o, v) => o.ColorCorrectionModel.Saturation = v, 
			             o => o.ColorCorrectionModel.saturation, 
			             1.0f);

			map.Register<ColorCorrectionNode, float>("Hue", 
			             (o, v) => o.ColorCorrectionModel.Hue = v, 
			             o => o.ColorCorrectionModel.hue, 
			             0.0f);

			return Node.RegisterProperties(map);
		}
		
		/// <inheritdoc />
		protected override void OnInitialize()
		{
			base.OnInitialize();
			ColorCorrectionModel.Dirty = true;
		}

		/// <inheritdoc />
		protected override void OnActiveChanged()
		{
			ColorCorrectionModel.Dirty = true;
			// Both flags are set before the base handler runs, so the model is recalculated when
			// the active state changes.
			ColorCorrectionModel.WorldDirty = false;
			base.OnActiveChanged();
		}

		/// <inheritdoc />
		protected override ModelCollection ProcessCustomModels(ModelCollection customModels)
		{
			// Ссылки на модели
			_customModels.CopyFrom(customModels);

			// With no color correction above this node, it combines with the identity model.
			ColorCorrectionModel parentModel = _customModels.GetEffectModel<ColorCorrectionModel>(ModelIndex.ColorCorrection) ??
			                                  Scene.ColorCorrectionModel.Identity;

			// Параметры коррекции цвета
			ColorCorrectionModel.CalculateWorldParams(parentModel);
			// Replaces the parent's model in the slot, so descendants combine with this node's
			// world parameters.
			_customModels.SetEffectModel(ModelIndex.ColorCorrection, ColorCorrectionModel);

			return _customModels;
		}
	}
}
