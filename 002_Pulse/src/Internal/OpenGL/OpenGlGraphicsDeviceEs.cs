/*
 * Concrete OpenGL ES 2.0 device: reports limits and capabilities read from GL and creates the ES
 * texture, render target and buffer types.
 */
using Pulse.Graphics;
using OpenTK.Graphics.ES20;
using BufferUsage = Pulse.Graphics.BufferUsage;

namespace Pulse.Internal.OpenGL
{
    internal class OpenGlGraphicsDeviceEs : OpenGlAbstractGraphicsDevice
    {
        public OpenGlGraphicsDeviceEs(IOpenGlGameView adapter)
            : base(adapter)
        {
        }

        /// <summary>
        /// Reads the texture unit count and maximum texture size from GL and always marks
        /// non-power-of-two textures as supported. It adds MapBufferWriteOnly only when the
        /// space-separated extension string contains the exact token GL_OES_mapbuffer.
        /// </summary>
        protected override GraphicsDeviceInfo GetInfo()
        {
            var info = new GraphicsDeviceInfo();

            GL.GetInteger(GetPName.MaxTextureImageUnits, out info.MaxTextureUnit);
            GL.GetInteger(GetPName.MaxTextureSize, out info.MaxTextureSize);

            info.RenderingApi = RenderingApi.OpenGles2;
            info.Capabilities = GraphicsDeviceCapabilities.NonPow2Textures;

            var extensions = GL.GetString(StringName.Extensions);
            var ext = extensions.Split(' ');

            for (int i = 0; i < ext.Length; ++i)
            {
                // Compares whole tokens ordinally, so a name that merely starts with this one does
                // not match.
                if (string.Compare(ext[i], "GL_OES_mapbuffer", System.StringComparison.Ordinal) == 0)
                {
                    info.Capabilities |= GraphicsDeviceCapabilities.MapBufferWriteOnly;
                }
            } 

            return info;
        }

        /// <summary>
        /// Only Texture2D is supported; any other T throws NotImplementedException.
        /// </summary>
        public override T CreateTexture<T>(SurfaceFormat format, int width, int height, bool premultipliedAlpha, System.IntPtr data)
        {
            if (typeof(T) == typeof(Texture2D))
            {
                return new OpenGlTexture2D(this, format, width, height, premultipliedAlpha, data) as T;
            }
            
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Only RenderTarget2D is supported; any other T throws NotImplementedException.
        /// </summary>
        public override T CreateRenderTarget<T>(SurfaceFormat format, int width, int height, bool premultiplied)
        {
            if (typeof(T) == typeof(RenderTarget2D))
            {
                return new OpenGlRenderTarget2D(this, format, width, height, premultiplied) as T;
            }

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Buffers are created as ES subclasses, which allocate their GL storage in the
        /// constructor, so a context must be current.
        /// </summary>
        public override IndexBuffer CreateIndexBuffer(IndexSize size, int indexCount, BufferUsage usage)
        {
            return new OpenGlIndexBufferEs(this, size, indexCount, usage);
        }

        public override VertexBuffer CreateVertexBuffer(VertexDescription description, int vertexCount, BufferUsage usage)
        {
            return new OpenGlVertexBufferEs(this, description, vertexCount, usage);
        }
    }
}
