using System;
using System.Collections.Generic;
using System.Text;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;
using Pulse.Internal.OpenGL.States;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// GLSL program made from one vertex and one fragment source, with #define lines for the
    /// program's defines put in front of both. Attribute locations are bound before linking and
    /// uniforms looked up after; the program is built again when the context comes back.
    /// </summary>
    internal abstract class OpenGlShaderProgram : AbstractProgram
    {
        private readonly string _vertexShader;
        private readonly string _fragmentShader;
        private readonly Dictionary<VertexDescription, OpenGlInputLayout> _layouts = new Dictionary<VertexDescription, OpenGlInputLayout>();
        private readonly float[] _projection = new float[4];
        private ulong _defines;

        public int Id;

        protected OpenGlShaderProgram(OpenGlAbstractGraphicsDevice device, string vertexShader, string fragmentShader)
            : base(device)
        {
            _vertexShader = vertexShader;
            _fragmentShader = fragmentShader;
        }

        protected abstract int VertexElementLocation(VertexElement ve);

        protected abstract int ProjectionLocation();

        protected abstract void DefinesToSource(ulong defines, StringBuilder sb);

        protected abstract void InitializeAttributeLocations();

        protected abstract void InitializeUniformLocations();

        /// <summary>
        /// Compiles and links the program for the defines and leaves it in use; a compile or link
        /// error throws with GL's log.
        /// </summary>
        public void Initialize(ulong defines)
        {
            _defines = defines;
            var header = new StringBuilder();
            DefinesToSource(defines, header);

            var vertex = CompileShader(ShaderType.VertexShader, header + _vertexShader);
            var fragment = CompileShader(ShaderType.FragmentShader, header + _fragmentShader);

            Id = GL.CreateProgram();
            GL.AttachShader(Id, vertex);
            GL.AttachShader(Id, fragment);
            InitializeAttributeLocations();
            GL.LinkProgram(Id);
            GL.DetachShader(Id, vertex);
            GL.DetachShader(Id, fragment);
            GL.DeleteShader(vertex);
            GL.DeleteShader(fragment);

            int linked;
            GL.GetProgram(Id, ProgramParameter.LinkStatus, out linked);
            if (linked == 0)
            {
                var log = GL.GetProgramInfoLog(Id);
                GL.DeleteProgram(Id);
                Id = 0;
                throw new InvalidOperationException("Shader program link failed: " + log);
            }

            GL.UseProgram(Id);
            InitializeUniformLocations();
        }

        private static int CompileShader(ShaderType type, string source)
        {
            var shader = GL.CreateShader(type);
            GL.ShaderSource(shader, source);
            GL.CompileShader(shader);
            int compiled;
            GL.GetShader(shader, ShaderParameter.CompileStatus, out compiled);
            if (compiled == 0)
            {
                var log = GL.GetShaderInfoLog(shader);
                GL.DeleteShader(shader);
                throw new InvalidOperationException(type + " compile failed: " + log);
            }
            return shader;
        }

        /// <summary>
        /// The layout of the description for this program, made once per description.
        /// </summary>
        public OpenGlInputLayout ProcessVertices(VertexDescription description)
        {
            OpenGlInputLayout layout;
            if (!_layouts.TryGetValue(description, out layout))
            {
                var elements = new OpenGlInputElement[description.Elements.Length];
                for (var i = 0; i < elements.Length; i++)
                {
                    var element = description.Elements[i];
                    elements[i] = new OpenGlInputElement { Location = VertexElementLocation(element), Format = element.Format, Offset = element.Offset };
                }
                layout = new OpenGlInputLayout(elements, description.Stride);
                _layouts.Add(description, layout);
            }
            return layout;
        }

        /// <summary>
        /// Sends scale and offset of the projection; the vertical ones are multiplied by the
        /// target's vertical scale (-1 flips drawing into a render target).
        /// </summary>
        public void ApplyProjection(OpenGlProjectionState projection, float verticalScale)
        {
            _projection[0] = projection.Projection[0];
            _projection[1] = projection.Projection[1] * verticalScale;
            _projection[2] = projection.Projection[2];
            _projection[3] = projection.Projection[3] * verticalScale;
            GL.Uniform4(ProjectionLocation(), _projection[0], _projection[1], _projection[2], _projection[3]);
        }

        protected override void OnContextLost()
        {
            Id = 0;
        }

        protected override void OnContextReady()
        {
            Initialize(_defines);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Id != 0)
            {
                GL.DeleteProgram(Id);
                Id = 0;
            }
            base.Dispose(disposing);
        }
    }
}
