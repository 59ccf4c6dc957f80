/*
 * Binds a native VPx video decoder that reads from a WebM source. Callers fill WebMIO with read
 * and seek callbacks plus a context pointer and create a decoder. They then query its
 * VideoDescription, decode frames by index and finally delete it. The callbacks are Cdecl so that
 * native code can call them through function pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.Vpx
{
    public static class Vpx 
    {
        private const String libvpx = "libvpxdecoder.so";

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int SeekCallback(IntPtr context, int offset, int whence);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int ReadCallback(IntPtr context, IntPtr buffer, int offset, int count);

		/// <summary>
		/// Passed by value to CreateDecoder. The delegates inside are marshaled to function
		/// pointers, so they must stay referenced for as long as the decoder lives.
		/// </summary>
		public struct WebMIO
		{
			internal ReadCallback ReadCb;
			internal SeekCallback SeekCb;
			internal IntPtr Context;
		}

		/// <summary>
		/// Filled in place by GetVideoDescription. Field order defines the native layout, and the
		/// bool marshals by default as a 4-byte value.
		/// </summary>
		public struct VideoDescription 
		{
            internal readonly uint FrameWidth;
            internal readonly uint FrameHeight;
            internal readonly int YAFrameWidth;
            internal readonly int YAFrameHeight;
            internal readonly int UVFrameWidth;
            internal readonly int UVFrameHeight;
            internal readonly uint TotalFrames;
            internal readonly float FrameRate;
            internal readonly bool Alpha;
        }

		public struct Image
		{
			internal readonly int fmt;
			internal readonly int cs;
			internal readonly int range;
			internal readonly int w;
			internal readonly int h;
			internal readonly int bit_depth;
			internal readonly int d_w;
			internal readonly int d_h;
			internal readonly int r_w;
			internal readonly int r_h;
			internal readonly int x_chroma_shift;
			internal readonly int y_chroma_shift;
			/// <summary>
			/// planes and stride both marshal inline as fixed four-element arrays.
			/// </summary>
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 4)]
			internal readonly IntPtr[] planes;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 4)]
			internal readonly int[] stride;
		}

		[DllImport (libvpx, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr CreateDecoder (WebMIO io);
   
		[DllImport (libvpx, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DeleteDecoder (IntPtr decoder);

		[DllImport (libvpx, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DecodeFrame (IntPtr decoder, int frameIndex);

		[DllImport (libvpx, CallingConvention = CallingConvention.Cdecl)]
		public static extern void GetVideoDescription (IntPtr decoder,
			ref VideoDescription descr);
    };
}
