/*
 * Describes a texture by its size, a single color and a premultiplied flag.
 */
namespace Pulse.Graphics
{
    public struct TextureDescription : IGraphicsResourceDescription
    {
        public Size Size;
        public Color Color;
        public bool Premultiplied;
    }
}
