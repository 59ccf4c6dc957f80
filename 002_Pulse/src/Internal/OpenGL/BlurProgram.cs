/*
 * Wraps the blur shader pair as a GL program. Attribute slots are bound to fixed indices, uniform
 * locations are looked up once the program exists, and per-draw values are pushed through
 * write-only properties. The flags passed to DefinesToSource choose which radius, alpha and
 * replace variants of the blur source get compiled, so each flag combination yields its own
 * program text. The setters issue GL.Uniform calls, which act on the program currently in use, so
 * they must be called while this program is active.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using OpenTK.Graphics.ES20;
using Pulse.Internal.OpenGL.GLSLSources;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// blur shader program
    /// </summary>
    internal class BlurProgram : OpenGlShaderProgram, IBlurProgram
    {
        #region Fields

        private int _cm; // projection matrix uniform location
        private int _va; // vertex attribute pointer location
        private int _lblurSize; // lblurSize uniform location
        /// <summary>
        /// Location of the "incolor" uniform, which BlurReplaceParameters fills with an RGB triple
        /// scaled to the 0 to 1 range.
        /// </summary>
        private int _lcolor;
        /// <summary>
        /// Location of the "alphaMultiplier" uniform, which is sent separately from the RGB color.
        /// </summary>
        private int _alphaMultiplier;
        private int _tex; // tex uniform location
        private int _tc; // text coord attribute pointer location

        #endregion

        #region Constructors

        public BlurProgram(OpenGlAbstractGraphicsDevice device) : base(device, GLSLSources.Blur.VertexShader, GLSLSources.Blur.FragmentShader)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initialize attribute locations 
        /// </summary>
        protected override void InitializeAttributeLocations()
        {
            // vShader.vp
            _va = 0;
            // VertexElementLocation returns these same fixed indices: position is at 0 and texture
            // coordinates are at 1. glBindAttribLocation only takes effect at the next link of the
            // program.
            _tc = 1;
            GL.BindAttribLocation(Id, _va, "av_Pos");
            GL.BindAttribLocation(Id, _tc, "av_TexCoord");
        }

        protected override int VertexElementLocation(VertexElement ve)
        {
            switch (ve.Usage)
            {
                case VertexUsage.Position:
                    return _va;
                case VertexUsage.TextureCoordinate:
                    return _tc;
                default:
                    // Any usage other than position or texture coordinate gets -1, meaning this
                    // program has no attribute for it.
                    return -1;
            }
        }

        protected override int ProjectionLocation()
        {
            return _cm;
        }

        protected override void InitializeUniformLocations()
        {
            _cm = OpenGlHelper.GetUniformLocation(Id, "uv_Projection");
            _tex = OpenGlHelper.GetUniformLocation(Id, "us_0");
            _lblurSize = OpenGlHelper.GetUniformLocation(Id, "v_size");
            _lcolor = OpenGlHelper.GetUniformLocation(Id, "incolor");
            _alphaMultiplier = OpenGlHelper.GetUniformLocation(Id, "alphaMultiplier");

            // The blur source samples through us_0 on texture unit 0, so the texture to blur must
            // be bound to unit 0.
            GL.Uniform1(_tex, 0);
        }

        protected override void DefinesToSource(ulong def, StringBuilder sb)
        {
            // Each set flag appends one #define line, tested in the fixed order below. A value of
            // 0 appends nothing, and several radius flags can be set together because each one is
            // tested on its own.
            var defines = (BlurProgramDefines)def;

            if ((defines & BlurProgramDefines.PremultAlpha) != 0)
            {
                sb.AppendLine("#define PREMULTALPHA");
            }

            if ((defines & BlurProgramDefines.Radius1) != 0)
            {
                sb.AppendLine("#define R1");
            }

            if ((defines & BlurProgramDefines.Radius2) != 0)
            {
                sb.AppendLine("#define R2");
            }

            if ((defines & BlurProgramDefines.Radius3) != 0)
            {
                sb.AppendLine("#define R3");
            }

            if ((defines & BlurProgramDefines.Radius4) != 0)
            {
                sb.AppendLine("#define R4");
            }

            if ((defines & BlurProgramDefines.Radius5) != 0)
            {
                sb.AppendLine("#define R5");
            }

            if ((defines & BlurProgramDefines.Radius6) != 0)
            {
                sb.AppendLine("#define R6");
            }

            if ((defines & BlurProgramDefines.Radius7) != 0)
            {
                sb.AppendLine("#define R7");
            }

            if ((defines & BlurProgramDefines.Replace) != 0)
            {
                sb.AppendLine("#define REPLACE");
            }
        }

        #endregion

        /// <summary>
        /// Устанавливает параметры блюра.
        /// </summary>
        public BlurReplaceParameters BlurReplaceParameters
        {
            set
            {
                // Channels are scaled from 0–255 to 0–1; for example, R = 255 gives 1.0 and R = 51
                // gives 0.2. Only RGB is sent here, because the alpha multiplier goes to its own
                // uniform.
                GL.Uniform3(_lcolor, value.Color.R * (1f / 255f), value.Color.G * (1f / 255f), value.Color.B * (1f / 255f));
                GL.Uniform1(_alphaMultiplier, value.AlphaMultiplier);
            }
        }

        /// <summary>
        /// Устанавливает размер блюра
        /// </summary>
        public Vector2D BlurSize
        {
            set
            {
                // Both components go unchanged into the "v_size" vec2 uniform, and the shader
                // source decides how X and Y are used.
                GL.Uniform2(_lblurSize, value.X, value.Y);
            }
        }
    }
}
