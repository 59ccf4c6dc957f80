using Pulse.Graphics;
using System.Text;
using OpenTK.Graphics.ES20;
using Pulse.Internal.OpenGL.GLSLSources;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// Shader program
    /// </summary>
    internal class BrightnessProgram : OpenGl20DefaultProgram, IBrightnessProgram
    {
        #region Fields

        private int _brLocation;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        public BrightnessProgram(OpenGlAbstractGraphicsDevice device)
            : base(device, DefaultShader.VertexShader, ImageAdjustShader.FragmentShader)
        {
            // nothing
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize uniforms locations 
        /// </summary>
        protected override void InitializeUniformLocations()
        {
            // This program's own location is taken first; the base then fills its locations,
            // including its own copy of "br".
            _brLocation = OpenGlHelper.GetUniformLocation(Id, "br");
            base.InitializeUniformLocations();
        }

        protected override void DefinesToSource(ulong defines, StringBuilder sb)
        {
            base.DefinesToSource(defines, sb);
            // Appended after the base defines so the shared image-adjust shader compiles only its
            // brightness branch.
            sb.AppendLine("#define BRIGHTNESS");
        }

        #endregion

        #region IShaderProgram members
        /// <summary>
        /// Brightness of image, min - completly black for  -1f, max - completly white for 1f
        /// </summary>
        public float Brightness
        {
            set
            {
                // One scalar goes to all three channels, so brightness shifts R, G and B equally;
                // -1 gives black and 1 gives white.
                GL.Uniform3(_brLocation, value, value, value);
            }
        }

        #endregion
    }
}
