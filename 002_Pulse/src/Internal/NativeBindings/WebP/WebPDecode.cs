using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Pulse.Internal.NativeBindings.WebP
{
	/// <summary>
	/// Output colorspace. Precisely match WEBP_CSP_MODE enum 
	/// in http://code.google.com/p/webp/source/browse/src/webp/decode.h
	/// </summary>
	public enum WEBP_CSP_MODE
	{
		/// <summary>native color-space for byte order R,G,B</summary>		
		MODE_RGB = 0,
		/// <summary>native color-space for byte order R,G,B,A</summary>	
		MODE_RGBA = 1,
		/// <summary>native color-space for byte order B,G,R</summary>	
		MODE_BGR = 2,
		/// <summary>native color-space for byte order B,G,R,A</summary>	
		MODE_BGRA = 3,
		/// <summary>native color-space for byte order A,R,G,B</summary>	
		MODE_ARGB = 4,
		/// <summary>
		/// These modes have no summaries. They are packed or planar formats, not byte-per-channel
		/// RGBA.
		/// </summary>
		MODE_RGBA_4444 = 5,
		MODE_RGB_565 = 6,
		/// <summary>premultiplied output</summary>	
		MODE_rgbA = 7,
		MODE_bgrA = 8,
		MODE_Argb = 9,
		MODE_rgbA_4444 = 10,
		MODE_YUV = 11,
		MODE_YUVA = 12,
		/// <summary>
		/// Count marker, not a usable mode.
		/// </summary>
		MODE_LAST = 13
	}

	/// <summary>
	/// Sequential layout keeps field order identical to the native RGBA buffer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WebPRGBABuffer
	{
		/** pointer to RGBA samples */
		public IntPtr rgba; 
		/** stride in bytes from one scanline to the next. */
		public int stride; 
		/** total size of the *rgba buffer. */
		public UIntPtr size; 
	}

	/// <summary>
	/// All four plane pointers come first, then the strides, then the sizes, in native order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WebPYUVABuffer
	{
		/** pointer to luma samples */
		public IntPtr y; 
		/** pointer to chroma u samples */
		public IntPtr u;
		/** pointer to chroma v samples */
		public IntPtr v; 
		/** pointer to alpha samples */
		public IntPtr a; 
		/**  luma stride */
		public int y_stride; 
		/**  chroma u stride */
		public int u_stride; 
		/** chroma v stride */
		public int v_stride; 
		/** alpha stride */
		public int a_stride; 
		/** luma plane size */
		public UIntPtr y_size; 
		/** chroma u plane size */
		public UIntPtr u_size; 
		/** chroma v plane size */
		public UIntPtr v_size; 
		/** alpha-plane size */
		public UIntPtr a_size; 
	}

	/// <summary>
	/// Field order is the native layout. The union and padding sizes set where private_memory sits.
	/// </summary>
	public struct WebPDecBuffer
	{
		/// <summary>
		/// Color-space.
		/// </summary>
		public WEBP_CSP_MODE colorspace; 
		/// <summary>
		/// Width of image.
		/// </summary>
		public int width; 
		/// <summary>
		/// Height of image.
		/// </summary>
		public int height; 
		/// <summary>
		/// If non-zero, 'internal_memory' pointer is not used.
		/// </summary>
		public int is_external_memory; 

		/// <summary>
		/// Nameless union of buffer structs.
		/// </summary>
		public Anonymous_690ed5ec_4c3d_40c6_9bd0_0747b5a28b54 u; 
		/// <summary>
		/// padding for later use.
		/// </summary>
		public PadBuffer pad; 

		/// <summary>
		/// Internally allocated memory (only when 
		/// is_external_memory is 0). Should not be used
		/// externally, but accessed via the buffer union.
		/// </summary>
		public IntPtr private_memory; 
		/// <summary>
		/// Size=16 makes the marshaller reserve 16 bytes even though only one uint is declared.
		/// Changing it shifts private_memory.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size=16)]
		[UnsafeValueType]
		public struct PadBuffer
		{
			public uint FixedElementField;
		}
	}

	/// <summary>
	/// Both members start at offset 0, forming a C union. Its size is that of the larger YUVA
	/// buffer.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct Anonymous_690ed5ec_4c3d_40c6_9bd0_0747b5a28b54
	{
		/// <summary>RGB-type</summary>
		[FieldOffset(0)]
		public WebPRGBABuffer RGBA; 
		/// <summary>YUV-type</summary>
		[FieldOffset(0)]
		public WebPYUVABuffer YUVA; 
	}

	/// <summary>
	/// Fields are positional. Adding or removing one misaligns every later option.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WebPDecoderOptions
	{
		/// <summary>=1: Skip filtering</summary>
		public int bypass_filtering; 
		/// <summary>=1: Disable fancy upsampling</summary>
		public int no_fancy_upsampling; 
		/// <summary>=1: We are using cropping feature. | If true, the output buffer is filled with the cropped area of the desired size.</summary>
		public int use_cropping;
		/// <summary>Left position for cropping.Will be snapped to even values.</summary>
		public int crop_left;
		/// <summary>Top position for cropping.Will be snapped to even values.</summary>
		public int crop_top;
		/// <summary> Width of the cropping area</summary>
		public int crop_width;
		/// <summary>Height of the cropping area</summary>
		public int crop_height;
		/// <summary>=1: We are using scaling feature. | If true, scaling is applied _after_ cropping.</summary>
		public int use_scaling;
		///<summary> Final width</summary>
		public int scaled_width;
		/// <summary> Final height</summary>
		public int scaled_height;
		
		// Extra options

		public int use_threads;
		/// <summary>dithering strength (0=Off, 100=full)</summary>
		public int dithering_strength;
		/// <summary>Forced rotation (to be applied _last_)</summary>
		public int force_rotation;
		/// <summary>
		/// Sits before the padding, so the padding size depends on its position.
		/// </summary>
		public int no_enhancement; 
		public PadBuffer pad;

		/// <summary>
		/// 20 bytes of reserved space after no_enhancement, kept to match the native struct size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size=20)]
		[UnsafeValueType]
		public struct PadBuffer
		{
			public uint FixedElementField;
		}
	}

	/// <summary>
	/// Features read from the bitstream header. Nonzero int fields act as true.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WebPBitstreamFeatures
	{
		public int width;
		public int height;
		public int has_alpha;
		public int bitstream_version;
		public int no_incremental_decoding;
		public int rotate;
		public int uv_sampling;
		public PadBuffer pad;

		/// <summary>
		/// 12 bytes of trailing padding, matching the native size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size=12)]
		[UnsafeValueType]
		public struct PadBuffer
		{
			public uint FixedElementField;
		}
	}

	/// <summary>
	/// Main object storing the configuration for advanced decoding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WebPDecoderConfig
	{
		/// <summary>Immutable bit-stream features (current or incoming)</summary>
		public WebPBitstreamFeatures input;
		/// <summary>Output buffer (can point to external mem)</summary>
		public WebPDecBuffer output;
		/// <summary>Decoding options</summary>
		public WebPDecoderOptions options;
	}

	/// <summary>
	/// decode status
	/// </summary>
	public enum VP8StatusCode
	{
		/// <summary>No error</summary>
		VP8_STATUS_OK,
		/// <summary>
		/// Numeric codes follow declaration order from 0 and must match the native status values.
		/// </summary>
		VP8_STATUS_OUT_OF_MEMORY,
		VP8_STATUS_INVALID_PARAM,
		VP8_STATUS_BITSTREAM_ERROR,
		VP8_STATUS_UNSUPPORTED_FEATURE,
		VP8_STATUS_SUSPENDED,
		VP8_STATUS_USER_ABORT,
		VP8_STATUS_NOT_ENOUGH_DATA
	}
}
