/*
 * Maps a sampler description's filters and U and V addressing modes to OpenGL ES enums once, at
 * construction. It holds no GL object, so the context hooks have nothing to rebuild.
 */
using Pulse.Graphics.States;
using Pulse.Graphics;
using OpenTK.Graphics.ES20;

namespace Pulse.Internal.OpenGL.States
{
    /// <summary>
    /// OpenGl implementation of sampler state
    /// </summary>
    internal class OpenGlSamplerState : SamplerState
    {
        internal TextureMinFilter MinFilter;
        internal TextureMagFilter MagFilter;

        internal TextureWrapMode AddressModeU;
        internal TextureWrapMode AddressModeV;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="description"></param>
        public OpenGlSamplerState(IGraphicsDevice device, SamplerDescription description)
            : base(device, description)
        {
            // The minification and magnification filters are converted separately because GL sets
            // them through separate texture parameters.
            MinFilter = OpenGlHelper.MinFilter2Gl(description.MinFilter);
            MagFilter = OpenGlHelper.MagFilter2Gl(description.MagFilter);

            // Only U and V wrap modes exist, which matches the two texture axes, S and T, that ES
            // 2.0 addresses.
            AddressModeU = OpenGlHelper.AddressMode2Gl(description.AddressModeU);
            AddressModeV = OpenGlHelper.AddressMode2Gl(description.AddressModeV);
        }

        /// <summary>
        /// From <see cref="IContextResource"/>
        /// </summary>
        protected override void OnContextLost()
        {
        }

        /// <summary>
        /// From <see cref="IContextResource"/>
        /// </summary>
        protected override void OnContextReady()
        {
        }
    }
}
