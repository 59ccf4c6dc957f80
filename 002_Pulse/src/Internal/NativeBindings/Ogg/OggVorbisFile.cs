using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.Ogg
{
    /// <summary>
    /// Wraps a vorbisfile OggVorbis_File that reads through caller-supplied callbacks. Lifecycle:
    /// construct, call Open once, use, then call Clear exactly once. Clear frees both the native
    /// struct and the GCHandle, so no member may be used afterwards.
    /// </summary>
    public class OggVorbisFile
    {
        private const string VorbisFileLibrary = "libtremor.so";

        // ReSharper disable PrivateFieldCanBeConvertedToLocalVariable
        private readonly ReadCallback _readCallback;
        /// <summary>
        /// The static RawStream callbacks call these after resolving the handle; native code never
        /// receives these delegates directly.
        /// </summary>
        private readonly SeekCallback _seekCallback;
        private readonly TellCallback _tellCallback;
        // ReSharper restore PrivateFieldCanBeConvertedToLocalVariable
        private IntPtr _vorbisFile;
        private GCHandle _handleOfThis;
        /// <summary>
        /// One callback table shared by all instances. It is static so its delegates are never
        /// collected while any stream is open. Each call finds its instance through the datasource
        /// handle instead.
        /// </summary>
        private static readonly NativeCallbacks Callbacks = new NativeCallbacks()
        {
            ReadFunction = RawStreamRead,
            SeekFunction = RawStreamSeek,
            TellFunction = RawStreamTell
        };

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_clear", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeClear(IntPtr vf);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_seekable", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeIsSeekable(IntPtr vf);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_open_callbacks", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeOpenCallbacks(IntPtr instance, IntPtr vf, IntPtr initial, int ibytes, NativeCallbacks callbacks);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_fopen", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeFOpen([In]string path, IntPtr vf);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_info", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NativeGetInfo(IntPtr vf, int link);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_comment", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NativeGetComment(IntPtr vf, int link);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_pcm_total", CallingConvention = CallingConvention.Cdecl)]
        private static extern long NativeGetLength(IntPtr vf, int i);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_raw_total", CallingConvention = CallingConvention.Cdecl)]
        private static extern long NativeGetRawLength(IntPtr vf, int i);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_pcm_seek_page", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeSeek(IntPtr vf, long pos);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_time_seek_page", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeSeekTime(IntPtr vf, double pos);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_pcm_tell", CallingConvention = CallingConvention.Cdecl)]
        private static extern long NativeGetPosition(IntPtr vf);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_time_tell", CallingConvention = CallingConvention.Cdecl)]
        private static extern double NativeGetTime(IntPtr vff);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_time_total", CallingConvention = CallingConvention.Cdecl)]
        private static extern double NativeGetDuration(IntPtr vf, int i);

        [DllImport(VorbisFileLibrary, EntryPoint = "ov_read", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeRead(IntPtr vf, IntPtr buffer, int length, int bigendianp, int word, int sgned,
            out int bitstream);

        #region liboggvorbisfile callbacks

        /// <summary>
        /// Works like fread: it asks for nmemb items of size bytes into ptr. Returning 0 tells
        /// vorbisfile that the stream has ended.
        /// </summary>
        private static uint RawStreamRead(IntPtr ptr, uint size, uint nmemb, IntPtr instancePtr)
        {
            var instance = (OggVorbisFile)GCHandle.FromIntPtr(instancePtr).Target;
            return (uint)instance._readCallback(ptr, (int)size, (int)nmemb);
        }

        private static int RawStreamTell(IntPtr instancePtr)
        {
            var instance = (OggVorbisFile)GCHandle.FromIntPtr(instancePtr).Target;
            return (int)instance._tellCallback();
        }

        /// <summary>
        /// Works like fseek: return 0 on success. Returning -1 makes vorbisfile treat the stream as
        /// unseekable.
        /// </summary>
        private static int RawStreamSeek(IntPtr instancePtr, long offset, NativeSeekMode whence)
        {
            var instance = (OggVorbisFile)GCHandle.FromIntPtr(instancePtr).Target;
            return instance._seekCallback(offset, whence);
        }

        #endregion

        public OggVorbisFile(ReadCallback readCallback, SeekCallback seekCallback, TellCallback tellCallback)
        {
            _readCallback = readCallback;
            _seekCallback = seekCallback;
            _tellCallback = tellCallback;

            // Pin "this", which constrains and protects the managed callbacks from the GC.
            _handleOfThis = GCHandle.Alloc(this);
        }

        /// <summary>
        /// Open a vorbis file as a stream.
        /// Call back functions are use instead of native file open functions.
        /// </summary>
        /// <returns>Zero on success, negative on error.</returns>
        public int Open(IntPtr initial, int bytes)
        {
            // The native struct lives in unmanaged memory so its address stays fixed between
            // native calls. NativeOggVorbisFile must be at least as large as the native
            // OggVorbis_File.
            _vorbisFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOggVorbisFile)));
            // The handle is the datasource that vorbisfile passes back to every callback; this is
            // how the static callbacks find this instance.
            return NativeOpenCallbacks(GCHandle.ToIntPtr(_handleOfThis), _vorbisFile, IntPtr.Zero, 0, Callbacks);
        }

        /// <summary>
        /// Return PCM or compressed data.
        /// </summary>
        /// <param name="buffer">Point to the data buffer.</param>
        /// <param name="length">The length of buffer (in bytes)</param>
        /// <param name="bigendianp">set this flag if you want big endian data. Specify 1 for big endian, 0 for little endian.</param>
        /// <param name="word">1 for 8 bits samples, 2 for 16 bits samples.</param>
        /// <param name="sgned">1 for signed output, 0 for unsigned.</param>
        /// <param name="bitstream">returns the bitstream number the
        /// last buffer was read from.</param>
        /// <returns>The bytes filled in buffer or zero for the end of the
        /// file or hole, or a negative error.</returns>
        public int Read(IntPtr buffer, int length, int bigendianp, int word, int sgned, out int bitstream)
        {
            int bs;
            int rtn = NativeRead(_vorbisFile, buffer, length, bigendianp, word, sgned, out bs);
            bitstream = bs;
            return rtn;
        }

        /// <summary>
        /// Determine whether the open OggVorbis_File is seekable.
        /// </summary>
        /// <returns>Non-zero if seeking is supported.</returns>
        public bool IsSeekable
        {
            get { return (NativeIsSeekable(_vorbisFile) != 0); }
        }

        /// <summary>
        /// Seek to a specific PCM sample offset.
        /// </summary>
        /// <param name="offset">The position in number of samples.</param>
        /// <returns>Zero on success, or OV_ENOSEEK/OV_EINVAL/OV_EBADLINK.</returns>
        public long Seek(long offset)
        {
            // Lands on the closest page boundary before the offset, not on the exact sample.
            return NativeSeek(_vorbisFile, offset);
        }

        /// <summary>
        /// Retrieve information about the vorbis stream.
        /// </summary>
        public VorbisInfo Info
        {
            get
            {
                // Link -1 asks for the current logical bitstream.
                var p = NativeGetInfo(_vorbisFile, -1);
                var vorbisInfo = (NativeVorbisInfo)Marshal.PtrToStructure(p, typeof (NativeVorbisInfo));
                return new VorbisInfo
                {
                    Version = vorbisInfo.Version,
                    Channels = vorbisInfo.Channels, 
                    Rate = vorbisInfo.Rate, 
                    BitrateLower = vorbisInfo.BitrateLower,
                    BitrateNominal = vorbisInfo.BitrateNominal,
                    BitrateUpper = vorbisInfo.BitrateUpper,
                    BitrateWindow = vorbisInfo.BitrateWindow, 
                    CodecSetup = vorbisInfo.CodecSetup
                };
            }
        }

        /// <summary>
        /// Get a total number of PCM samples.
        /// </summary>
        public long PcmLength
        {
            get
            {
                // Link -1 sums all logical bitstreams. vorbisfile returns the negative OV_EINVAL
                // when the stream is not seekable.
                return NativeGetLength(_vorbisFile, -1);
            }
        }

        /// <summary>
        /// Get the total duration, in seconds, of the vorbis stream.
        /// </summary>
        public double Duration
        {
            get
            {
                return NativeGetDuration(_vorbisFile, -1);
            }
        }

        /// <summary>
        /// Close down the vorbis file stream.
        /// </summary>
        /// <returns>Zero on success, or OV_EBADLINK on failure.</returns>
        public int Clear()
        {
            // ov_clear runs first, while the struct memory still exists, because it releases
            // buffers referenced from inside it. The handle is freed last so it stays resolvable
            // until the native side is finished.
            int returnValue = NativeClear(_vorbisFile);

            Marshal.FreeHGlobal(_vorbisFile);

            _handleOfThis.Free();

            return returnValue;
        }
    }
}
