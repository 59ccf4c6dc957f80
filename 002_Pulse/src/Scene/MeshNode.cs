/*
 * Renders a mesh loaded by name. MeshName is registered in the property map alongside the
 * MeshRendererNode properties, and initialization loads that mesh through the content manager into
 * the inherited renderer.
 */
using Pulse.Components;

namespace Pulse.Scene
{
    public class MeshNode : MeshRendererNode
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public string MeshName;

        public MeshNode(Game game, Pulse.Content.IContentManager manager) : base(game, manager) {}

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static Pulse.Components.PropertyMap RegisterProperties(Pulse.Components.PropertyMap map)
        {
            map.Register<MeshNode, string>("MeshName", delegate (MeshNode o, string v) { o.MeshName = v; }, delegate (MeshNode o) { return o.MeshName; }, null);

            return MeshRendererNode.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A null or empty name skips the load and leaves the renderer's Mesh unchanged.
            if (!string.IsNullOrEmpty(MeshName))
            {
                MeshRenderer.Mesh = ContentManager.Load<Pulse.Graphics.Mesh>(MeshName);
            }
        }
    }
}
