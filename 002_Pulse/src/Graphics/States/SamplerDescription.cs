/*
 * Describes how a texture is sampled, as a value type that can serve as a resource description
 * key.
 */
namespace Pulse.Graphics.States
{
    /// <summary>
    /// Texture filtering and addressing.
    /// </summary>
    public struct SamplerDescription : IGraphicsResourceDescription
    {
        /// <summary>
        /// MinFilter applies when the texture is drawn smaller than its pixels, MagFilter when
        /// drawn larger.
        /// </summary>
        public TextureFilter MinFilter;
        public TextureFilter MagFilter;
        public TextureAddressMode AddressModeU;
        public TextureAddressMode AddressModeV;

        /// <summary>
        /// Coordinates outside the texture take the edge pixels instead of wrapping.
        /// </summary>
        public static readonly SamplerDescription LinearClamp = new SamplerDescription
        {
            MinFilter = TextureFilter.Linear,
            MagFilter = TextureFilter.Linear,
            AddressModeU = TextureAddressMode.Clamp,
            AddressModeV = TextureAddressMode.Clamp
        };
    }
}
