using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.WebP
{
	/// <summary>
	/// libwebp's advanced decoding entry points, which take the config structs of WebPDecode.cs.
	/// </summary>
	internal static class WebPNativeMethods
	{
		private const string WebPLibrary = "libwebp";

		/// <summary>
		/// The decoder ABI this binding's structs follow; libwebp refuses a config of another major
		/// version.
		/// </summary>
		internal const int DecoderAbiVersion = 0x0209;

		[DllImport(WebPLibrary, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int WebPInitDecoderConfigInternal(ref WebPDecoderConfig config, int version);

		/// <summary>
		/// Fills config.input with the features and config.output with the pixels; free the output
		/// with WebPFreeDecBuffer.
		/// </summary>
		[DllImport(WebPLibrary, CallingConvention = CallingConvention.Cdecl)]
		internal static extern VP8StatusCode WebPDecode(IntPtr data, UIntPtr dataSize, ref WebPDecoderConfig config);

		[DllImport(WebPLibrary, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void WebPFreeDecBuffer(ref WebPDecBuffer buffer);
	}
}
