/*
 * Connects a VpxIOSystem's read and seek delegates to native WebM IO. The constructor takes a
 * GCHandle to this object and puts its IntPtr into a WebMIO as the context, next to two static
 * callbacks. When native code calls back, the static methods turn the context back into this
 * object and forward to the stored read or seek delegate. Dispose frees the handle, so native code
 * must not call back afterwards.
 */
using System;
using Pulse.Video.VpxDecoder;
using static Pulse.Internal.NativeBindings.Vpx.Vpx;

namespace Pulse.Internal.NativeBindings.Vpx
{
    internal class VpxIoSystemNativeBinding
    {
        private readonly VpxIOSystem _ioSystem;
        private readonly IntPtr _handleOfThis;
        public VpxIoSystemNativeBinding(VpxIOSystem ioSystem)
        {
            _ioSystem = ioSystem;
            _readFunc = ioSystem.Read;
            _seekFunc = ioSystem.Seek;
            // The handle keeps this object alive while native code holds the context, and it lets
            // the static callbacks find the object from a plain IntPtr.
            _handleOfThis = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(this));
            WebMIO = new WebMIO
                         {
                             ReadCb = ReadCallback,
                             SeekCb = SeekCallback,
                             Context = _handleOfThis
                         };
        }

        /// <summary>
        /// As static readonly fields, the callback delegates stay reachable for the life of the
        /// process, so the garbage collector cannot collect them while native code may still call
        /// them.
        /// </summary>
        private static readonly ReadCallback ReadCallback = InternalRead;

        private readonly VpxIOSystem.ReadDelegate _readFunc;

        private static readonly SeekCallback SeekCallback = InternalSeek;

        private readonly VpxIOSystem.SeekDelegate _seekFunc;

        private static int InternalRead(IntPtr context, IntPtr buffer, int offset, int count)
        {
            var vpx = (VpxIoSystemNativeBinding)System.Runtime.InteropServices.GCHandle.FromIntPtr(context).Target;
            return vpx._readFunc(buffer, offset, count);
        }

        private static int InternalSeek(IntPtr context, int offset, int whence)
        {
            var vpx = (VpxIoSystemNativeBinding)System.Runtime.InteropServices.GCHandle.FromIntPtr(context).Target;
            return vpx._seekFunc(offset, whence);
        }

        public WebMIO WebMIO { get; private set; }

        /// <summary>
        /// Without this call the handle keeps the object rooted, and it is never collected.
        /// </summary>
        public void Dispose()
        {
            System.Runtime.InteropServices.GCHandle.FromIntPtr(_handleOfThis).Free();
        }
    }
}
