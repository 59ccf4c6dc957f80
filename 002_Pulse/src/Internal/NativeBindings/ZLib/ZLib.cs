using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.ZLib
{
    /// <summary>
    /// Provides an interface to the zlib compression library.
    /// </summary>
    public class ZLib
    {
        private const string ZlibLibrary = "libzlib.so";
        /// <summary>
        /// Cdecl must match how the native zlib exports its functions.
        /// </summary>
        private const CallingConvention Convention = CallingConvention.Cdecl;
        /// <summary>
        /// Passed to every init call; zlib compares it against the loaded library and returns
        /// VersionError when they differ.
        /// </summary>
        private const string ZLibVersion = "1.2.8";
        /// <summary>
        /// This one mutable struct holds all stream state. It is passed by ref on every call so
        /// that zlib's updates to next_in, next_out and the avail counts are kept here. Deflate and
        /// inflate share it, so one instance runs one init, calls, End sequence at a time.
        /// </summary>
        private ZStream _zStream;

        [DllImport(ZlibLibrary, CallingConvention = Convention, EntryPoint = "deflateInit_")]
        private static extern ReturnCode DeflateInit_(ref ZStream strm, Pulse.Zlib.CompressionLevel level, string version, int zstreamSize);
        [DllImport(ZlibLibrary, CallingConvention = Convention, EntryPoint = "deflateInit2_")]
        private static extern ReturnCode DeflateInit2_(ref ZStream strm, Pulse.Zlib.CompressionLevel level, CompressionMethod method, int windowBits, MemoryLevel memLevel, CompressionStrategy strategy, string version, int zstreamSize);
        [DllImport(ZlibLibrary, CallingConvention = Convention, EntryPoint = "deflate")]
        private static extern ReturnCode Deflate(ref ZStream strm, FlushType flush);
        [DllImport(ZlibLibrary, CallingConvention = Convention, EntryPoint = "deflateEnd")]
        private static extern ReturnCode DeflateEnd(ref ZStream strm);
        /// <summary>
        /// The version is marshalled as an ANSI C string, which is what zlib reads.
        /// </summary>
        [DllImport(ZlibLibrary, CallingConvention = Convention, EntryPoint = "inflateInit2_")]
        private static extern ReturnCode InflateInit2_(ref ZStream strm, Int32 windowBits, [MarshalAs (UnmanagedType.LPStr)] string version, int zstreamSize);
        [DllImport(ZlibLibrary, CallingConvention = Convention, EntryPoint = "inflate")]
        private static extern ReturnCode Inflate(ref ZStream strm, FlushType flush);
        [DllImport(ZlibLibrary, CallingConvention = Convention, EntryPoint = "inflateEnd")]
        private static extern ReturnCode InflateEnd(ref ZStream strm);

        /// <summary>
        /// Initializes a new instance of the <see cref="ZLib.ZLib"/> class.
        /// </summary>
        public ZLib()
        {
        }

        /// <summary>
        /// Initialize this instance for deflate.
        /// </summary>
        /// <param name="level">A value between 0 and 9 indicating how much time should be spent compressing.</param>
        /// <param name="windowBits">The base two logarithm of the window size.</param>
        public ReturnCode DeflateInit(Zlib.CompressionLevel level, int windowBits)
        {
            // The size of the managed ZStream layout is passed so zlib can refuse a struct whose
            // size differs from its own z_stream.
            return DeflateInit2_(ref _zStream, level, CompressionMethod.Deflated, windowBits, MemoryLevel.Default, CompressionStrategy.Default, ZLibVersion, Marshal.SizeOf(typeof(ZStream)));
        }

        /// <summary>
        /// Perform the deflation of this instance from the in buffer to the out buffer.
        /// </summary>
        /// <param name="flush">The desired flushing mode.</param>
        public ReturnCode Deflate(FlushType flush)
        {
            // After each call, OutAvailableBytes and InAvailableBytes show how much room and input
            // remain.
            return Deflate(ref _zStream, flush);
        }
            
        /// <summary>
        /// Ends the deflation process.
        /// </summary>
        public ReturnCode DeflateEnd()
        {
            return DeflateEnd(ref _zStream);
        }

        /// <summary>
        /// Initialize this instance for inflation.
        /// </summary>
        /// <param name="windowBits">The base two logarithm of the window size.</param>
        public ReturnCode InflateInit(int windowBits)
        {
            // zlib reads windowBits as 8 to 15 for a zlib header, negative for raw deflate, plus
            // 16 for gzip, or plus 32 to detect the header.
            return InflateInit2_(ref _zStream, windowBits, ZLibVersion, Marshal.SizeOf(typeof(ZStream)));
        }

        /// <summary>
        /// Perform the inflation of this instance.
        /// </summary>
        /// <param name="flush">The desired flushing mode.</param>
        public ReturnCode Inflate(FlushType flush)
        {
            return Inflate(ref _zStream, flush);
        }

        /// <summary>
        /// Ends the inflation process.
        /// </summary>
        public ReturnCode InflateEnd()
        {
            return InflateEnd(ref _zStream);
        }

        /// <summary>
        /// Gets or sets the buffer for input of deflated/inflated bytes.
        /// </summary>
        /// <value>The buffer for input of deflated/inflated bytes.</value>
        public IntPtr InBuffer { set { _zStream.next_in = value; } }

        /// <summary>
        /// Gets or sets the buffer for output of deflated/inflated bytes.
        /// </summary>
        /// <value>The buffer for output of deflated/inflated bytes.</value>
        public IntPtr OutBuffer { set { _zStream.next_out = value; } }

        /// <summary>
        /// Gets or sets the amount of bytes left in the out buffer.
        /// </summary>
        /// <value>The amount of bytes left in the out buffer.</value>
        public int OutAvailableBytes { get { return (int)_zStream.avail_out; } set { _zStream.avail_out = (uint)value; } }

        /// <summary>
        /// Gets or sets the amount of bytes left in the in buffer.
        /// </summary>
        /// <value>The amount of bytes left in the in buffer.</value>
        public int InAvailableBytes { get { return (int)_zStream.avail_in; } set { _zStream.avail_in = (uint)value; } }

        /// <summary>
        /// Gets a human-readable error message for a given error code.
        /// </summary>
        public static String GetErrorMessage(ReturnCode error)
        {
            // Any code not listed, including other negative values, gives "Unknown error".
            switch (error)
            {
                case ReturnCode.Ok:
                    return "No error";
                case ReturnCode.StreamEnd:
                    return "End of stream reaced";
                case ReturnCode.NeedDict:
                    return "A preset dictionary is needed";
                case ReturnCode.StreamError:
                    return "Stream error";
                case ReturnCode.DataError:
                    return "Data was corrupted";
                case ReturnCode.MemError:
                    return "Out of memory";
                case ReturnCode.BufError:
                    return "Not enough room in provided buffer";
                case ReturnCode.VersionError:
                    return "Incompatible zlib library version";
                default:
                    return "Unknown error";
            }
        }
    }
}
