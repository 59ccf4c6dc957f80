/*
 * Forwards each texture passed to SetData into the wrapped MaskTextureNode's MaskModel, where it
 * becomes the node's mask texture.
 */
using Pulse.Graphics;

namespace Pulse.Scene.Output
{
    public class MaskNodeOutput : IOutput<Texture2D>
    {
        readonly MaskTextureNode _node;

        public MaskNodeOutput(MaskTextureNode node)
        {
            _node = node;
        }

        public void SetData(Texture2D data)
        {
            _node.MaskModel.MaskTexture = data;
        }
    }
}
