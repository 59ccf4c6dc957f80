/*
 * Vertex buffer for OpenGL ES that maps its storage with the OES map-buffer extension. Map and
 * unmap each bind this buffer first because both calls act on the current array buffer. Only write
 * mapping is supported; any other mode throws NotSupportedException.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;
using BufferUsage = Pulse.Graphics.BufferUsage;

namespace Pulse.Internal.OpenGL
{
    internal class OpenGlVertexBufferEs : OpenGlAbstractVertexBuffer
    {
        public OpenGlVertexBufferEs(OpenGlAbstractGraphicsDevice device, VertexDescription description, int vertexCount, BufferUsage usage)
            : base(device, description, vertexCount, usage)
        { }

        protected override IntPtr MapInternal(BufferMapMode mapMode)
        {
            OpenglDevice.BindVertexBuffer(this);
            switch (mapMode)
            {
                case BufferMapMode.Write:
                    return GL.Oes.MapBuffer(All.ArrayBuffer, All.WriteOnlyOes);
                default:
                    throw new NotSupportedException();
            }
        }
        protected override void UnMapInternal()
        {
            OpenglDevice.BindVertexBuffer(this);
            GL.Oes.UnmapBuffer(All.ArrayBuffer);
        }
    }
}
