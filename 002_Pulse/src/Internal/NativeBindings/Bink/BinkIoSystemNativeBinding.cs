/*
 * Routes Bink's file reads to a managed BinkIoSystem. The constructor caches the system's
 * ReadHeader and ReadFrame delegates, allocates a GCHandle to itself (exposed as HandleOfThis) and
 * registers a static open callback with the native library. When Bink opens a stream, that
 * callback fills the BINKIO table with static callbacks and stores the open key in iodata. The
 * read callbacks turn iodata back into this instance and forward to the cached delegates, while
 * the remaining callbacks are fixed stubs. Dispose frees the handle, so it must come after Bink
 * stops calling back with it.
 */
using System;
using System.Runtime.InteropServices;
using Pulse.Video.Bink;

namespace Pulse.Internal.NativeBindings.Bink
{
    class BinkIoSystemNativeBinding
    {
        private readonly BinkIoSystem.ReadFrameDelegate _readFrame;
        private readonly BinkIoSystem.ReadHeaderDelegate _readHeader;
        private readonly BinkIoSystem _ioSystem;

        public BinkIoSystemNativeBinding(BinkIoSystem ioSystem)
        {
            _ioSystem = ioSystem;
            _readFrame = ioSystem.ReadFrame;
            _readHeader = ioSystem.ReadHeader;

            // Pin "this", which constrains and protects the managed callbacks from the GC.
            HandleOfThis = GCHandle.ToIntPtr(GCHandle.Alloc(this));

            // set the io subsystem to ours.
            BinkNativeWrapper.NativeMethods.BinkSetIO(OpenDelegate);
        }

        /// <summary>
        /// These are held in static fields so the marshaled delegates stay reachable for the life
        /// of the process; native code keeps their function pointers after BinkFileOpen returns,
        /// and a collected delegate would leave those pointers dangling.
        /// </summary>
        private static readonly BinkNativeWrapper.BINKIOREADHEADER ReadHeaderDelegate = BinkFileReadHeader;
        private static readonly BinkNativeWrapper.BINKIOREADFRAME ReadFrameDelegate = BinkFileReadFrame;
        private static readonly BinkNativeWrapper.BINKIOGETBUFFERSIZE GetBufferSizeDelegate = BinkFileGetBufferSize;
        private static readonly BinkNativeWrapper.BINKIOSETINFO SetInfoDelegate = BinkFileSetInfo;
        private static readonly BinkNativeWrapper.BINKIOIDLE IdleDelegate = BinkFileIdle;
        private static readonly BinkNativeWrapper.BINKIOCLOSE CloseDelegate = BinkFileClose;
        private static readonly BinkNativeWrapper.BINKIOBGCONTROL BgControlDelegate = BinkFileBgControl;
        private static readonly BinkNativeWrapper.BINKIOOPEN OpenDelegate = BinkFileOpen;

        public IntPtr HandleOfThis { get; private set; }

        internal static int BinkFileOpen(ref BinkNativeWrapper.BINKIO bnkio, [In]
        [MarshalAs(UnmanagedType.LPStr)]
        IntPtr key, uint flags)
        {

            bnkio.ReadHeader = ReadHeaderDelegate;
            bnkio.ReadFrame = ReadFrameDelegate;
            bnkio.GetBufferSize = GetBufferSizeDelegate;
            bnkio.SetInfo = SetInfoDelegate;
            bnkio.Idle = IdleDelegate;
            bnkio.Close = CloseDelegate;
            bnkio.BGControl = BgControlDelegate;
            // The read callbacks cast iodata back through GCHandle.FromIntPtr, so the key given to
            // BinkOpen has to be a HandleOfThis value.
            bnkio.iodata = key;

            return 1;
        }

        internal static uint BinkFileReadHeader(ref BinkNativeWrapper.BINKIO bnkio, Int32 offset, IntPtr dest, uint size)
        {
            var me = (BinkIoSystemNativeBinding) GCHandle.FromIntPtr(bnkio.iodata).Target;
            return me._readHeader(offset, dest, size);
        }

        internal static uint BinkFileReadFrame(ref BinkNativeWrapper.BINKIO bnkio, uint framenum, Int32 origofs, IntPtr dest, uint size)
        {
            var me = (BinkIoSystemNativeBinding) GCHandle.FromIntPtr(bnkio.iodata).Target;
            // The destination address is passed to the managed delegate as a 64-bit integer rather
            // than an IntPtr.
            return me._readFrame(framenum, origofs, dest.ToInt64(), size);
        }

        internal static uint BinkFileGetBufferSize(ref BinkNativeWrapper.BINKIO bnkio, uint size)
        {
            // Asks for no buffer beyond the size Bink proposes, so a request of 65536 returns
            // 65536.
            return size;
        }

        internal static void BinkFileSetInfo(ref BinkNativeWrapper.BINKIO bnkio, IntPtr buf, uint size, uint fileSize, uint simulate)
        {
        }

        internal static uint BinkFileIdle(ref BinkNativeWrapper.BINKIO bnkio)
        {
            return 0;
        }

        internal static void BinkFileClose(ref BinkNativeWrapper.BINKIO bnkio)
        {
        }

        internal static Int32 BinkFileBgControl(ref BinkNativeWrapper.BINKIO bnkio, uint control)
        {
            return 0;
        }

        public void Dispose()
        {
            GCHandle.FromIntPtr(HandleOfThis).Free();
        }
    }
}
