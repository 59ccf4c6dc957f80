/*
 * Owns a GL array buffer for vertex data, created and sized at construction and again on context
 * return. The buffer is deleted on context loss and on dispose, and it binds through the device
 * before each upload so the device's binding cache stays current.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;
using BufferUsage = Pulse.Graphics.BufferUsage;

namespace Pulse.Internal.OpenGL
{
    internal abstract class OpenGlAbstractVertexBuffer : VertexBuffer
    {
        private readonly OpenTK.Graphics.ES20.BufferUsage _usage;
        protected readonly OpenGlAbstractGraphicsDevice OpenglDevice;

        internal int VertexBufferId;

        protected OpenGlAbstractVertexBuffer(OpenGlAbstractGraphicsDevice device, VertexDescription description, int vertexCount, BufferUsage usage)
            :base(device, description, vertexCount, usage)
        {
            _usage = OpenGlHelper.BufferUsage2Gl(usage);
            OpenglDevice = device;
            Init();
        }

        private void Init()
        {
            GL.GenBuffers(1, out VertexBufferId);
            OpenglDevice.BindVertexBuffer(this);
            // The initial store holds ElementsCount vertices of Stride bytes each, uninitialized.
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(Stride * ElementsCount), IntPtr.Zero, _usage);
        }

        private void DeInit()
        {
            GL.DeleteBuffers(1, ref VertexBufferId);
            // Zeroing the id leaves no stale GL name after deletion.
            VertexBufferId = 0;
        }

        protected override void SetData(IntPtr data, int vertexCount)
        {
            OpenglDevice.BindVertexBuffer(this);
            // Reallocates the whole store to vertexCount vertices.
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(Stride * vertexCount), data, _usage);
        }

        protected override void SetSubData(IntPtr data, int offset, int vertexCount)
        {
            OpenglDevice.BindVertexBuffer(this);
            // Offset and count are in vertices: with a 20-byte stride, offset 3 and count 2 write
            // 40 bytes starting at byte 60.
            GL.BufferSubData(BufferTarget.ArrayBuffer, (IntPtr)(Stride * offset), (IntPtr)(Stride * vertexCount), data);
        }

        protected override void OnContextLost()
        {
            DeInit();
        }

        protected override void OnContextReady()
        {
            Init();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeInit();
            }

            base.Dispose(disposing);
        }
    }
}
