/*
 * Hue rotation program built on the shared image-adjust source with HUE defined. Setting Hue
 * rebuilds a 3×3 color matrix on the CPU and uploads it to the "hue" uniform.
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
    internal class HueProgram : OpenGl20DefaultProgram, IHueProgram
    {
        private int _mtxLocation;
        /// <summary>
        /// Holds the nine floats of a 3×3 matrix. It is allocated once and refilled on each Hue
        /// set, so no new array is created per call.
        /// </summary>
        private readonly float[] _matrix = new float[9];
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        public HueProgram(OpenGlAbstractGraphicsDevice device)
            : base(device, DefaultShader.VertexShader, ImageAdjustShader.FragmentShader)
        {
            // nothing
        }

        protected override void InitializeUniformLocations()
        {
            _mtxLocation = OpenGlHelper.GetUniformLocation(Id, "hue");
            base.InitializeUniformLocations();
        }

        protected override void DefinesToSource(ulong defines, StringBuilder sb)
        {
            base.DefinesToSource(defines, sb);
            sb.AppendLine("#define HUE");
        }

        /// <summary>
        /// Hue, 0 - no modification, 1 - one cycle hue, 0.5 - HALF circle hue
        /// </summary>
        public float Hue
        {
            set
            {
                // The last argument is the same slot that SetParams in the default program fills
                // with its saturation value; here it is fixed at 1.
                Pulse.Graphics.Hue.CreateHueTransformFlashColorSpace(_matrix, value, 1);
                // With transpose false, GL reads the nine values column by column.
                GL.UniformMatrix3(_mtxLocation, 1, false, _matrix);
            }
        }
    }
}
