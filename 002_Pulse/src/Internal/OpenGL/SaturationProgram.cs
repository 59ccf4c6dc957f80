/*
 * Saturation program built on the shared image-adjust source with SATURATION defined. Setting
 * Saturation sends the factor plus a per-channel term built from luma weights, and both are
 * computed on the CPU so the shader receives ready values.
 */
using Pulse.Graphics;
using System.Text;
using OpenTK.Graphics.ES20;
using Pulse.Internal.OpenGL.GLSLSources;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// Shader program
    /// </summary>
    internal class SaturationProgram : OpenGl20DefaultProgram, ISaturationProgram
    {
        #region Fields

        private int _yconvLocation;
        private int _satLocation;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        public SaturationProgram(OpenGlAbstractGraphicsDevice device)
            : base(device, DefaultShader.VertexShader, ImageAdjustShader.FragmentShader)
        {
            // nothing
        }
        #endregion

        #region IShaderProgram
        /// <summary>
        /// Saturation of image, min - completly gray for  0f, max - original color for 1f, behind 1f - oversaturate
        /// </summary>
        public float Saturation
        {
            set
            {
                // The weights 0.299, 0.587 and 0.114 are the standard luma coefficients for red,
                // green and blue, and they sum to 1.
                const float rv = 0.299f;
                const float gv = 0.587f;
                const float bv = 0.114f;
                // Each weight is scaled by (1 − saturation). A value of 0 gives the full weights
                // (0.299, 0.587, 0.114), 1 gives all zeros, 0.5 gives (0.1495, 0.2935, 0.057), and
                // values above 1 make the terms negative.
                float rt = rv * (1.0f - value);
                float gt = gv * (1.0f - value);
                float bt = bv * (1.0f - value);

                // The two uniforms are independent, so the order of these writes does not matter.
                GL.Uniform1(_satLocation, value);
                GL.Uniform3(_yconvLocation, rt, gt, bt);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initialize uniform locations 
        /// </summary>
        protected override void InitializeUniformLocations()
        {
            // Its own locations are fetched before the base ones, and all of them need only the
            // linked program Id.
            _yconvLocation = OpenGlHelper.GetUniformLocation(Id, "yconv");
            _satLocation = OpenGlHelper.GetUniformLocation(Id, "sat");

            base.InitializeUniformLocations();
        }


        protected override void DefinesToSource(ulong defines, StringBuilder sb)
        {
            base.DefinesToSource(defines, sb);
            sb.AppendLine("#define SATURATION");
        }
        #endregion

    }
}
