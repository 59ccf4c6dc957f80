/*
 * Pins a managed array so the garbage collector cannot move it and hands out raw addresses of its
 * elements. The pin is released by Dispose or, if Dispose is never called, by the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace Pulse
{
    internal class IntPtrArray : IDisposable
    {
        private readonly Array _pBuffer;
        private GCHandle _pHandle;

        public IntPtrArray(Array buffer)
        {
            _pBuffer = buffer;
            _pHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);

        }

        ~IntPtrArray()
        {
            _pHandle.Free();
        }

        public void Dispose()
        {   
            _pHandle.Free();

            GC.SuppressFinalize(this);
        }

        public IntPtr this[int idx]
        {
            get
            {
                return Marshal.UnsafeAddrOfPinnedArrayElement(_pBuffer, idx);
            }
        }

        public static implicit operator IntPtr(IntPtrArray fixedBuffer)
        {
            // Converts to the address of element 0, the start of the pinned buffer.
            return fixedBuffer[0];
        }
    }
}
