using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.Bink
{
    /// <summary>
    /// Declarations that mirror the native Bink API. Native code reads or writes every struct here,
    /// so field order and widths must stay exactly as declared.
    /// </summary>
    class BinkNativeWrapper
    {
        public class NativeConstants
        {
            /// <summary>
            /// Flag bits for the flags argument of BinkOpen. Some values share a bit with a surface
            /// value below: BINKSURFACESLOW and BINKNOTHREADEDIO are both 0x08000000, and
            /// BINKSURFACEDIRECT and BINKFROMMEMORY are both 0x04000000. A constant only means what
            /// its name says in the argument it belongs to.
            /// </summary>
            public const int BINKYAINVERT = 0x00000800;
            public const int BINKFRAMERATE = 0x00001000;
            public const int BINKPRELOADALL = 0x00002000;
            public const int BINKSNDTRACK = 0x00004000;
            public const int BINKOLDFRAMEFORMAT = 0x00008000;
            public const int BINKRBINVERT = 0x00010000;
            public const int BINKGRAYSCALE = 0x00020000;
            public const int BINKNOSKIP = 0x00080000;
            public const int BINKALPHA = 0x00100000;
            public const int BINKNOFILLIOBUF = 0x00200000;
            public const int BINKSIMULATE = 0x00400000;
            public const int BINKFILEHANDLE = 0x00800000;
            public const int BINKIOSIZE = 0x01000000;
            public const int BINKIOPROCESSOR = 0x02000000;
            public const int BINKFROMMEMORY = 0x04000000;
            public const int BINKNOTHREADEDIO = 0x08000000;
            public const int BINKNOFRAMEBUFFERS = 0x00000400;
            public const int BINKNOYPLANE = 0x00000200;
            public const int BINKRUNNINGASYNC = 0x00000100;
            public const int BINKWILLLOOP = 0x00000080;
            public const int BINKDONTCLOSETHREADS = 0x00000040;
            public const int BINKFILEOFFSET = 0x00000020;
            /// <summary>
            /// This is zero, so it is what passing no surface bits selects, and a bitwise AND can
            /// never detect it.
            /// </summary>
            public const int BINKSURFACEFAST = 0x00000000;
            public const int BINKSURFACESLOW = 0x08000000;
            public const int BINKSURFACEDIRECT = 0x04000000;
            /// <summary>
            /// Bit 31 is above int.MaxValue, which is why the cast is unchecked; the resulting int
            /// is negative.
            /// </summary>
            public const int BINKCOPYALL = unchecked((int)0x80000000);
            /// <summary>
            /// BINKCOPY2XH through BINKCOPYNOSCALING form one three-bit field in bits 28 to 30, not
            /// independent bits. For example, 0x10000000 | 0x20000000 gives 0x30000000, which is
            /// BINKCOPY2XW. Pick exactly one of them.
            /// </summary>
            public const int BINKCOPY2XH = 0x10000000;
            public const int BINKCOPY2XHI = 0x20000000;
            public const int BINKCOPY2XW = 0x30000000;
            public const int BINKCOPY2XWH = 0x40000000;
            public const int BINKCOPY2XWHI = 0x50000000;
            public const int BINKCOPY1XI = 0x60000000;
            public const int BINKCOPYNOSCALING = 0x70000000;
        }

        public class NativeMethods
        {
            private const string BinkLibrary = "BinkAndroid";

            /// <summary>
            /// This returns a pointer to native text, not a managed string.
            /// </summary>
            [DllImport(BinkLibrary)]
            public static extern IntPtr BinkGetError();

            /// <summary>
            /// The key goes to the open callback installed with BinkSetIO. With
            /// BinkIoSystemNativeBinding, that callback treats the key as a GCHandle, so the key
            /// must be that object's HandleOfThis.
            /// </summary>
            [DllImport(BinkLibrary)]
            public static extern IntPtr BinkOpen(IntPtr key, uint flags);

            [DllImport(BinkLibrary)]
            public static extern int BinkDoFrame(IntPtr bnk);

            [DllImport(BinkLibrary)]
            public static extern void BinkNextFrame(IntPtr bnk);

            [DllImport(BinkLibrary)]
            public static extern int BinkWait(IntPtr bnk);

            [DllImport(BinkLibrary)]
            public static extern void BinkClose(IntPtr bnk);

            [DllImport(BinkLibrary)]
            public static extern int BinkPause(IntPtr bnk, int pause);

            [DllImport(BinkLibrary)]
            public static extern void BinkGoto(IntPtr bnk, uint frame, int flags);

            [DllImport(BinkLibrary)]
            public static extern void BinkSetSoundTrack(uint totalTracks, IntPtr tr);

            /// <summary>
            /// Native code calls this delegate during later opens, so it must stay reachable for as
            /// long as BinkOpen may be called.
            /// </summary>
            [DllImport(BinkLibrary)]
            public static extern void BinkSetIO(BinkNativeWrapper.BINKIOOPEN io);

            /// <summary>
            /// The managed name differs from the export only in case; EntryPoint keeps the exported
            /// symbol name.
            /// </summary>
            [DllImport(BinkLibrary, EntryPoint = "BinkSetIOSize")]
            public static extern void BinkSetIoSize(uint iosize);
        }

        #region Properties

        /// <summary>
        /// Managed view of the native BINK header. Keep the fields in this order and at these
        /// widths, because native code lays them out.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BINK
        {
            public uint Width;                    // Width in pixels
            public uint Height;                   // Height in pixels
            public uint Frames;                   // Total number of frames
            public uint FrameNum;                 // Frame to decompress (the next one, if between BinkDoFrames)
            public uint LastFrameNum;             // Last frame decompressed (the last one, if between BinkDoFrames )
            /// <summary>
            /// The frame rate is a fraction. For example, FrameRate 30000 with FrameRateDiv 1001
            /// gives about 29.97 frames per second.
            /// </summary>
            public uint FrameRate;                // Frame rate of bink (Frames per second = FrameRate / FrameRateDiv )
            public uint FrameRateDiv;
            public uint ReadError;                // the last error that occurred while trying to async read.
            public uint OpenFlags;                // The open flags actually used.
            public uint BinkType;                 // Information about the Bink file's original video and encoding.
            public uint Size;                     // File size
            public uint FrameSize;                // Total of per-frame data only.
            public uint SndSize;                  // Total size of sound data
            public uint FrameChangePercent;       // Average percent of pixels changed
            public Int32 NumTracks;               // number of sound tracks
            public Int32 NumRects;                // number of rectangles we're updating this frame
            public Int32 soundon;                 // are the sounds on?
            public Int32 videoon;                 // is the video on?
            public Int32 needon;                  // was our window on when this frame was opened, or when last updated?
            public uint closing;                  // we've called BinkClose, abort everything and get out
            /// <summary>
            /// The eight rectangles are declared one by one so they lie inline, like a fixed C
            /// array. Only the first NumRects apply to the current frame.
            /// </summary>
            public BINKRECT r1, r2, r3, r4, r5, r6, r7, r8; // the list of rectangles that we're updating
            public ulong FileOffset;              // Offset adjustment for reading a Bink file not at the start of a file
            public uint Highest1SecRate;          // Highest 1-sec data rate
            public uint Highest1SecFrame;         // Frame where it occurred
            /// <summary>
            /// This is a native pointer and has to be marshalled separately into BINKFRAMEBUFFERS.
            /// </summary>
            public IntPtr FrameBuffers;           // BINKFRAMEBUFFERS*
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BINKFRAMEBUFFERS
        {
            public Int32 TotalFrames;    // Total number of frames
            public uint YABufferWidth;   // Frame buffer Y slice width
            public uint YABufferHeight;  // Frame buffer Y slice height
            public uint cRcBBufferWidth; // Frame buffer cR/cB slice width
            public uint cRcBBufferHeight;// Frame buffer cR/cB slice height
            public uint FrameNum;        // Frame that these buffers hold
            public BINKFRAMEPLANESET Frame1; // Primary frame planes
            public BINKFRAMEPLANESET Frame2; // Secondary frame planes
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BINKFRAMEPLANESET
        {
            public BINKPLANE YPlane;     // Luminance plane
            public BINKPLANE cRPlane;    // Red chroma plane
            public BINKPLANE cBPlane;    // Blue chroma plane
            public BINKPLANE APlane;     // Alpha plane
        }

        /// <summary>
        /// Per-file I/O block that native code passes by reference to every callback. The delegate
        /// fields are marshalled as function pointers, and iodata carries whatever the open
        /// callback stored in it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BINKIO
        {
            public BINKIOREADHEADER ReadHeader;
            public BINKIOREADFRAME ReadFrame;
            public BINKIOGETBUFFERSIZE GetBufferSize;
            public BINKIOSETINFO SetInfo;
            public BINKIOIDLE Idle;
            public BINKIOCLOSE Close;
            public BINKIOBGCONTROL BGControl;
            public IntPtr bink;                         // the BINK
            public IntPtr suspend_callback;             // NULL - called when we idle, suspend if desired
            public IntPtr try_suspend_callback;         // NULL - called when we idle, suspend if desired
            public IntPtr resume_callback;              // NULL - called when we idle, resume if desired
            public IntPtr idle_on_callback;             // NULL - called when background on
            public IntPtr simulate_callback;            // NULL - called when going into folded simulation mode
            public IntPtr timer_callback;               // NULL - returns a 1ms clock if timer is disabled
            public IntPtr flipendian_callback;          // NULL - used to byte flip image buffers between endian CPUs
            public IntPtr lockedadd_callback;           // NULL - thread-safe 32bit increment (with 64bit adds too)

            public uint ReadError;                      // got a read error
            public uint DoingARead;                     // are we doing a read?
            public uint BytesRead;                      // total bytes read, for measuring rate

            public uint Working;                        // are we doing work? (used by threads to determine if busy)

            public uint TotalTime;                      // we're counting total thread time
            public uint ForegroundTime;                 // total time as the foreground thread
            public uint IdleTime;                       // total time when i was idle
            public uint ThreadTime;                     // total time as a thread

            public uint BufSize;
            public uint BufHighUsed;
            public uint CurBufSize;
            public uint CurBufUsed;

            public uint Suspended;
            /// <summary>
            /// Reserves three 32-bit words inline so that iodata keeps its native offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.U4)]
            public uint[] align;

            public IntPtr iodata;                       // your data
        }


        /// <summary>
        /// BufferPitch is the byte distance between the starts of consecutive rows. For example,
        /// row 3 starts at Buffer + 3 * BufferPitch.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BINKPLANE
        {
            public IntPtr Buffer;
            public Int32 Allocate;
            public uint BufferPitch;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BINKRECT
        {
            public Int32 Left;
            public Int32 Top;
            public Int32 Width;
            public Int32 Height;
        }


        #endregion


        #region Delegates

        /// <summary>
        /// Signatures for the callbacks the native I/O layer calls. BINKIO is passed by ref so that
        /// changes made in a callback reach native code, such as the callbacks and iodata set by
        /// the open callback.
        /// </summary>
        public delegate Int32 BINKIOOPEN(ref BINKIO Bnkio, [In]IntPtr key, uint flags);
        public delegate uint BINKIOREADHEADER(ref BINKIO Bnkio, Int32 Offset, IntPtr Dest, uint Size);
        public delegate uint BINKIOREADFRAME(ref BINKIO Bnkio, uint Framenum, Int32 origofs, IntPtr dest, uint size);
        public delegate uint BINKIOGETBUFFERSIZE(ref BINKIO Bnkio, uint Size);
        public delegate void BINKIOSETINFO(ref BINKIO Bnkio, IntPtr Buf, uint Size, uint FileSize, uint simulate);
        public delegate uint BINKIOIDLE(ref BINKIO Bnkio);
        public delegate void BINKIOCLOSE(ref BINKIO Bnkio);
        public delegate Int32 BINKIOBGCONTROL(ref BINKIO Bnkio, uint Control);

        #endregion
    }
}
