/*
 * Declares the marshaling types for Ogg Vorbis decoding. NativeVorbisInfo and VorbisInfo carry the
 * same eight fields in the same order. Each Cdecl native callback delegate takes an instance
 * pointer that its public counterpart lacks.
 */
using System;
using System.Runtime.InteropServices;
using Math = System.Math;

namespace Pulse.Internal.NativeBindings.Ogg
{
	internal struct NativeVorbisInfo
	{
		internal int Version;
		internal int Channels;
		internal int Rate;
		internal int BitrateUpper;
		internal int BitrateNominal;
		internal int BitrateLower;
		internal int BitrateWindow;
		internal IntPtr CodecSetup;
	}

	public struct VorbisInfo
	{
		public int Version;
		public int Channels;
		public int Rate;
		public int BitrateUpper;
		public int BitrateNominal;
		public int BitrateLower;
		public int BitrateWindow;
		public IntPtr CodecSetup;
	}

	/// <summary>
	/// The native read uses unsigned sizes and an instance pointer, while ReadCallback uses signed
	/// ints and has no instance.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate uint ReadFunctionDelegate(IntPtr ptr, uint size,
		uint nmemb, IntPtr instancePtr);

	public delegate int ReadCallback(IntPtr ptr, int size, int nmemb);

	/// <summary>
	/// Seek passes a 64-bit offset and a NativeSeekMode both to native code and to SeekCallback.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate int SeekFunctionDelegate(IntPtr instancePtr, long offset,
		NativeSeekMode whence);

	public delegate int SeekCallback(long offset, NativeSeekMode whence);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate int TellFunctionDelegate(IntPtr instancePtr);

	public delegate long TellCallback();
}
