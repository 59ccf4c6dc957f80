/*
 * Puts its own TransformModel into slot 1 of the custom models it returns, giving ParticleNode a
 * reference position.
 */
using Pulse.Content;

namespace Pulse.Scene
{
    public class ReferenceModelSceneObject : Node
    {
        private readonly ModelCollection _customModels;

        public ReferenceModelSceneObject(Game game, IContentManager contentManager) : base(game, contentManager)
        {
            _customModels = new ModelCollection();
        }

        protected override ModelCollection ProcessCustomModels(ModelCollection customModels)
        {
            // One collection is reused on every call.
            _customModels.CopyFrom(customModels);
            _customModels.SetModel(1, this.TransformModel);
            return _customModels;
        }
    }
}
