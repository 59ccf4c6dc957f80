/*
 * Holds a GL element array buffer for the device's index buffers. Storage is allocated at
 * construction and again each time the context returns, and deleted on context loss and on
 * dispose. Every upload binds through the device so its binding cache stays current.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;
using BufferUsage = Pulse.Graphics.BufferUsage;

namespace Pulse.Internal.OpenGL
{
    internal abstract class OpenGlAbstractIndexBuffer : IndexBuffer
    {
        private readonly OpenTK.Graphics.ES20.BufferUsage _usage;
        protected readonly OpenGlAbstractGraphicsDevice OpenglDevice;
        internal int IndexBufferId;
      

        protected OpenGlAbstractIndexBuffer(OpenGlAbstractGraphicsDevice device, IndexSize size, int indexCount, BufferUsage usage )
            : base(device, size, indexCount, usage)
        {
            _usage = OpenGlHelper.BufferUsage2Gl(usage);
            OpenglDevice = device;
            Init();
        }

        private void Init()
        {
            IndexBufferId = OpenGlHelper.GenBuffer();
            OpenglDevice.BindIndexBuffer(this);
            // Allocates Stride times ElementsCount bytes with no initial data.
            GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(Stride * ElementsCount), IntPtr.Zero, _usage);
        }

        private void DeInit()
        {
            GL.DeleteBuffers(1, ref IndexBufferId);
            // Zeroing the id leaves no stale GL name after the buffer is deleted.
            IndexBufferId = 0;
        }

        protected override void SetData(IntPtr data, int indexCount)
        {
            OpenglDevice.BindIndexBuffer(this);
            // Replaces the whole store with one sized for indexCount, which may differ from the
            // constructed count.
            GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)((int)IndexSize * indexCount), data, _usage);
        }

        protected override void SetSubData(IntPtr data, int offset, int indexCount)
        {
            OpenglDevice.BindIndexBuffer(this);
            // Offset and count are in indices and scaled to bytes: with two-byte indices, offset
            // 10 and count 4 write 8 bytes starting at byte 20.
            GL.BufferSubData(BufferTarget.ElementArrayBuffer, (IntPtr)((int)IndexSize * offset), (IntPtr)((int)IndexSize * indexCount), data);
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
