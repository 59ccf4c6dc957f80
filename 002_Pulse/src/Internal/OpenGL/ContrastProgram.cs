/*
 * Contrast adjustment program. It reuses the default program's attributes and uniforms but
 * compiles the shared image-adjust fragment source with CONTRAST defined, and it adds two
 * uniforms. Setting Contrast sends the factor together with a middle point derived from it.
 */
using System.Text;
using OpenTK.Graphics.ES20;

using Pulse.Internal.OpenGL.GLSLSources;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// Shader program
    /// </summary>
    internal class ContrastProgram : OpenGl20DefaultProgram, IContrastProgram
    {
        #region Fields

        private int _ctrLocation;
        private int _middleLocation;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        public ContrastProgram(OpenGlAbstractGraphicsDevice device)
            : base(device, DefaultShader.VertexShader, ImageAdjustShader.FragmentShader)
        {
            // nothing
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initialize uniform locations 
        /// </summary>
        protected override void InitializeUniformLocations()
        {
            // Its own locations are fetched before the base lookups. Both need only the linked
            // program Id, and neither depends on the other.
            _ctrLocation = OpenGlHelper.GetUniformLocation(Id, "ctr");
            _middleLocation = OpenGlHelper.GetUniformLocation(Id, "middle");
            base.InitializeUniformLocations();
        }

        protected override void DefinesToSource(ulong defines, StringBuilder sb)
        {
            base.DefinesToSource(defines, sb);
            // The base defines come first, then CONTRAST selects the contrast branch of the shared
            // image-adjust source.
            sb.AppendLine("#define CONTRAST");
        }

        #endregion

        #region IShaderProgram

        /// <summary>
        /// Contrast value
        /// </summary>
        public float Contrast
        {
            set
            {
                // The middle point comes from Contrast.FlashMiddlePoint for the same factor and is
                // copied into all three channels, so each color component pivots around the same
                // value.
                float middle = Pulse.Graphics.Contrast.FlashMiddlePoint(value);
                GL.Uniform3(_middleLocation, middle, middle, middle);
                GL.Uniform1(_ctrLocation, value);
            }
        }
        #endregion
    }
}
