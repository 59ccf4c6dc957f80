/*
 * A scene node that draws a skinned mesh through its own SkinnedMeshRenderer. The mesh is loaded
 * by MeshName from the content manager during initialization, so the name must be set before then.
 * Its MeshFrame and MeshName properties are registered in a static map that chains to Node's
 * registrations.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Renderers;

namespace Pulse.Scene
{
    public class SkinnerNode : Node
    {
        public readonly SkinnedMeshRenderer SkinnedMeshRenderer;

        public string MeshName;

        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public SkinnerNode(Game game, IContentManager manager) : base(game, manager)
        {

            SkinnedMeshRenderer = new SkinnedMeshRenderer();

        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {

            map.Register<SkinnerNode, MeshFrame>("MeshFrame",
                (o, v) => o.SkinnedMeshRenderer.MeshFrame = v, o => o.SkinnedMeshRenderer.MeshFrame,
                default(MeshFrame));

            map.Register<SkinnerNode, string>("MeshName",
                (o, v) => o.MeshName = v, o => o.MeshName);

            return Node.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // With no name set, the renderer keeps whatever SkinnedMesh it already had.
            if (!string.IsNullOrEmpty(MeshName))
            {
                SkinnedMeshRenderer.SkinnedMesh = ContentManager.Load<SkinnedMesh>(MeshName);
            }
        }

        protected override void DrawSelf(GameTime time, Batcher batcher)
        {
            // Draws with the transform model's world color through the batcher's primitive
            // batcher.
            SkinnedMeshRenderer.Draw(TransformModel.worldColor,batcher.UsePrimitiveBatcher());
        }
    }
}
