using System;
using System.IO;
using System.Runtime.InteropServices;
using Pulse.Graphics;
using Pulse.Images;
using Pulse.Internal.NativeBindings.WebP;

namespace Pulse.Media
{
	/// <summary>
	/// Decodes the image formats that the engine reads by itself: WebP, through libwebp, and PVR
	/// (version 3) textures in the PVRTC formats. A platform's provider derives from it, decodes the
	/// formats its system knows and leaves the rest to this one. Other formats give null.
	/// </summary>
	public class DefaultImageProvider : IImageProvider
	{
		public Image Decode(Stream stream)
		{
			return Decode(stream, new ImageOption());
		}

		/// <summary>
		/// A WebP image is scaled to the option's size when it asks for scaling; a PVR texture is
		/// kept as it is.
		/// </summary>
		public virtual Image Decode(Stream stream, ImageOption option)
		{
			stream.Seek(0, SeekOrigin.Begin);
			var data = new byte[stream.Length];
			var read = 0;
			while (read < data.Length)
			{
				var count = stream.Read(data, read, data.Length - read);
				if (count <= 0)
				{
					break;
				}
				read += count;
			}

			if (WebPImage.IsCompatible(data))
			{
				return WebPImage.Decode(data, option);
			}
			if (PvrImage.IsCompatible(data))
			{
				return new PvrImage(data);
			}
			return null;
		}

		/// <summary>
		/// Premultiplied RGBA pixels that libwebp allocated; they are freed with the image.
		/// </summary>
		private sealed class WebPImage : Image
		{
			private WebPDecBuffer _buffer;

			private WebPImage(WebPDecBuffer buffer)
			{
				_buffer = buffer;
			}

			/// <summary>
			/// A RIFF file of form WEBP.
			/// </summary>
			public static bool IsCompatible(byte[] data)
			{
				return data.Length >= 12 && data[0] == 'R' && data[1] == 'I' && data[2] == 'F' && data[3] == 'F'
					&& data[8] == 'W' && data[9] == 'E' && data[10] == 'B' && data[11] == 'P';
			}

			/// <summary>
			/// Null when libwebp cannot decode the data.
			/// </summary>
			public static WebPImage Decode(byte[] data, ImageOption option)
			{
				var config = new WebPDecoderConfig();
				if (WebPNativeMethods.WebPInitDecoderConfigInternal(ref config, WebPNativeMethods.DecoderAbiVersion) == 0)
				{
					return null;
				}
				config.output.colorspace = WEBP_CSP_MODE.MODE_rgbA;
				if (option.Scale)
				{
					config.options.use_scaling = 1;
					config.options.scaled_width = option.OutWidth;
					config.options.scaled_height = option.OutHeight;
				}

				VP8StatusCode status;
				var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
				try
				{
					status = WebPNativeMethods.WebPDecode(handle.AddrOfPinnedObject(), (UIntPtr)data.Length, ref config);
				}
				finally
				{
					handle.Free();
				}
				return status == VP8StatusCode.VP8_STATUS_OK ? new WebPImage(config.output) : null;
			}

			public override bool PremultipliedAlpha
			{
				get { return true; }
			}

			public override SurfaceFormat GetFormat()
			{
				return SurfaceFormat.Rgba8888;
			}

			public override int GetWidth()
			{
				return _buffer.width;
			}

			public override int GetHeight()
			{
				return _buffer.height;
			}

			public override IntPtr GetData()
			{
				return _buffer.u.RGBA.rgba;
			}

			protected override void Dispose(bool disposing)
			{
				WebPNativeMethods.WebPFreeDecBuffer(ref _buffer);
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// A PVR version 3 file: the header, its metadata, then the top level of the first surface,
		/// which is handed on as it is, pinned until the image is disposed.
		/// </summary>
		private sealed class PvrImage : Image
		{
			private const uint Version3 = 0x03525650;
			private static readonly int HeaderSize = Marshal.SizeOf(typeof(PvrHeader));

			private readonly PvrHeader _header;
			private GCHandle _handle;
			private readonly IntPtr _pixels;

			public PvrImage(byte[] data)
			{
				_handle = GCHandle.Alloc(data, GCHandleType.Pinned);
				var start = _handle.AddrOfPinnedObject();
				_header = (PvrHeader)Marshal.PtrToStructure(start, typeof(PvrHeader));
				_pixels = IntPtr.Add(start, HeaderSize + (int)_header.metadata_size);
			}

			/// <summary>
			/// Only the PVRTC formats, whose numbers in the header are those of PvrPixelFormat; the
			/// upper word of a packed uncompressed format is not zero.
			/// </summary>
			public static bool IsCompatible(byte[] data)
			{
				return data.Length >= HeaderSize && BitConverter.ToUInt32(data, 0) == Version3
					&& BitConverter.ToUInt32(data, 12) == 0 && BitConverter.ToUInt32(data, 8) <= (uint)PvrPixelFormat.RgbaPvrtc4;
			}

			public override bool PremultipliedAlpha
			{
				get { return false; }
			}

			public override SurfaceFormat GetFormat()
			{
				switch ((PvrPixelFormat)_header.pixels_format)
				{
					case PvrPixelFormat.RgbPvrtc2:
						return SurfaceFormat.RgbPvrtc2;
					case PvrPixelFormat.RgbaPvrtc2:
						return SurfaceFormat.RgbaPvrtc2;
					case PvrPixelFormat.RgbPvrtc4:
						return SurfaceFormat.RgbPvrtc4;
					default:
						return SurfaceFormat.RgbaPvrtc4;
				}
			}

			public override int GetWidth()
			{
				return (int)_header.width;
			}

			public override int GetHeight()
			{
				return (int)_header.height;
			}

			public override IntPtr GetData()
			{
				return _pixels;
			}

			protected override void Dispose(bool disposing)
			{
				if (_handle.IsAllocated)
				{
					_handle.Free();
				}
				base.Dispose(disposing);
			}
		}
	}
}
