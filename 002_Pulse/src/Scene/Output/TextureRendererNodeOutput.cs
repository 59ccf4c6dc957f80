/*
 * Routes each texture given to SetData onto the wrapped TextureRendererNode's TextureRenderer, so
 * a texture producer can drive that node through IOutput.
 */
using Pulse.Graphics;

namespace Pulse.Scene.Output
{
    public class TextureRendererNodeOutput : IOutput<Texture2D>
    {
        readonly TextureRendererNode _node;
        
        public TextureRendererNodeOutput(TextureRendererNode node)
        {
            _node = node;
        }

        public void SetData(Texture2D data)
        {
            _node.TextureRenderer.Texture = data;
        }
    }
}
