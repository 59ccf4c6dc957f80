/*
 * A scene node holding a SoundModel whose world values come from the sound model passed in through
 * the custom model collection. ProcessCustomModels copies the incoming collection into a reused
 * field and computes world parameters against the model in slot 0. It then returns the copy with
 * this node's model in that slot.
 */
using Pulse.Components;
using Pulse.Content;

namespace Pulse.Scene
{
	public class SoundModelNode : Node
	{
		private readonly ModelCollection _customModels;

		public readonly SoundModel SoundModel;

		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		public SoundModelNode(Game game, IContentManager contentManager) : base(game, contentManager)
		{
			SoundModel = new SoundModel();
			_customModels = new ModelCollection();
		}

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<SoundModelNode, float>("Volume", (o, v) => o.SoundModel.Volume = v, o => o.SoundModel.Volume,
				1.0f);

			return Node.RegisterProperties(map);
		}

		protected override ModelCollection ProcessCustomModels(ModelCollection customModels)
		{
			_customModels.CopyFrom(customModels);

			// Falls back to the identity model when slot 0 holds no SoundModel.
			var parentModel = _customModels.GetModel<SoundModel>(0) ?? SoundModel.Identity;
			SoundModel.CalculateWorldParams(parentModel);
			_customModels.SetModel(0, SoundModel);
			return _customModels;
		}
	}
}
