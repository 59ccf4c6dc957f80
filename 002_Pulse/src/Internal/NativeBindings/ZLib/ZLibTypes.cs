using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.ZLib
{
	#region Enums

	/// <summary>
	/// Expresses the compression method.
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// The only method value declared. zlib defines 8 as deflate.
		/// </summary>
		Deflated = 8
	}

	/// <summary>
	/// Expresses the compression strategy.
	/// </summary>
	public enum CompressionStrategy
	{
		/// <summary>
		/// Normal compression strategy.
		/// </summary>
		Default = 0,
		/// <summary>
		/// To be used with user defined filters.
		/// </summary>
		Filtered = 1,
		/// <summary>
		/// Huffman coding only, without string matching.
		/// </summary>
		HuffmanOnly = 2,
		/// <summary>
		/// Force Run-Length Encoding.
		/// </summary>
		Rle = 3,
		/// <summary>
		/// Uses fixed Huffman codes only.
		/// </summary>
		Fixed = 4
	}

	/// <summary>
	/// Values map directly to zlib flush constants 0 to 4.
	/// </summary>
	public enum FlushType
	{
		NoFlush = 0,
		PartialFlush = 1,
		SyncFlush = 2,
		FullFlush = 3,
		Finish = 4,
	}

	/// <summary>
	/// Default and Level8 are both 8, so converting 8 to a name may return either.
	/// </summary>
	public enum MemoryLevel
	{
		Default = 8,
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
		Level4 = 4,
		Level5 = 5,
		Level6 = 6,
		Level7 = 7,
		Level8 = 8,
		Level9 = 9,
	}

	/// <summary>
	/// Negative values are errors, and 0 to 2 are non-error results.
	/// </summary>
	public enum ReturnCode
	{
		Ok = 0,
		StreamEnd = 1,
		NeedDict = 2,
		Errno = -1,
		StreamError = -2,
		DataError = -3,
		MemError = -4,
		BufError = -5,
		VersionError = -6
	}

	internal enum DataType
	{
		Binary = 0,
		Ascii = 1,
		Unknown = 2
	}

	#endregion

	#region Structs
	
	/// <summary>
	/// Field order must match the native z_stream. The uint fields fit only where native long is 32
	/// bits.
	/// </summary>
	internal struct ZStream
	{
		public IntPtr next_in;
		public uint avail_in;
		public uint total_in;

		public IntPtr next_out;
		public uint avail_out;
		public uint total_out;

		/// <summary>
		/// Marshalled as an ANSI string from the native message pointer, and may be null.
		/// </summary>
		public string msg { get { return Marshal.PtrToStringAnsi(msg_ptr); } }
		IntPtr msg_ptr;
		/// <summary>
		/// Owned by zlib. These fields are kept only to hold the layout.
		/// </summary>
		IntPtr state;
		IntPtr zalloc;
		IntPtr zfree;
		IntPtr opaque;

		public DataType data_type;

		public uint adler;
		uint reserved;
	}

	#endregion
}
