namespace Pulse.Graphics
{
    /// <summary>
    /// Device program built for one set of defines.
    /// </summary>
    public abstract class AbstractProgram : GraphicsResource, IProgram
    {
        protected AbstractProgram(IGraphicsDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Defines a program needs to draw the texture: Coloring with no texture, else Texturing,
        /// with AlphaTexture for an alpha-only texture and PremultAlpha for premultiplied pixels.
        /// </summary>
        public static ProgramDefines GetTextureDefines(Texture texture)
        {
            if (texture == null)
                return ProgramDefines.Coloring;
            var defines = ProgramDefines.Texturing;
            if (texture.Format == SurfaceFormat.Alpha)
                defines |= ProgramDefines.AlphaTexture;
            if (texture.PremultipliedAlpha)
                defines |= ProgramDefines.PremultAlpha;
            return defines;
        }
    }
}
