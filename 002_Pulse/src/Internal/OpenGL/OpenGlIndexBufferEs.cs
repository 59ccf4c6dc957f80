/*
 * Index buffer for OpenGL ES 2.0 whose mapping goes through the OES map-buffer extension. Map and
 * unmap each bind this buffer first, because GL acts on whatever buffer is bound to the
 * element-array target.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;
using BufferUsage = Pulse.Graphics.BufferUsage;

namespace Pulse.Internal.OpenGL
{
    internal class OpenGlIndexBufferEs : OpenGlAbstractIndexBuffer
    {
        public OpenGlIndexBufferEs(OpenGlAbstractGraphicsDevice device, IndexSize size, int indexCount, BufferUsage usage)
            : base(device, size, indexCount, usage)
        {
        }

        /// <summary>
        /// Only write mapping exists in ES 2.0 (through GL_OES_mapbuffer); other modes throw.
        /// </summary>
        protected override IntPtr MapInternal(BufferMapMode mapMode)
        {
            OpenglDevice.BindIndexBuffer(this);
            switch (mapMode)
            {
                case BufferMapMode.Write:
                    return GL.Oes.MapBuffer(All.ElementArrayBuffer, All.WriteOnlyOes);
                default:
                    throw new NotSupportedException();
            }
        }

        protected override void UnMapInternal()
        {
            // Binds again before unmapping, since another index buffer may have been bound while
            // this one was mapped.
            OpenglDevice.BindIndexBuffer(this);
            GL.Oes.UnmapBuffer(All.ElementArrayBuffer);
        }
    }
}
