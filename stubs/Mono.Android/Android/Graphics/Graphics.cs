// Stands in for android.graphics of Xamarin's Mono.Android: Point, the pixel Format and the bitmap
// types. BitmapFactory hands the decoding (PNG, JPEG, GIF, BMP) on to the StbImageSharp package and
// gives ARGB_8888 bitmaps with premultiplied alpha, as Android's decoder does; data it cannot
// decode gives null, as on Android.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Android.Runtime;
using StbImageSharp;

namespace Android.Graphics
{
	public enum Format
	{
		Rgb565 = 4
	}

	[Register("android/graphics/Point")]
	public class Point : Java.Lang.Object
	{
		public int X;
		public int Y;

		public Point()
		{
		}

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	[Register("android/graphics/Bitmap")]
	public sealed class Bitmap : Java.Lang.Object
	{
		/// <summary>
		/// RGBA bytes, row after row.
		/// </summary>
		private readonly byte[] _pixels;
		private GCHandle _locked;

		/// <summary>
		/// The pixels of a width x height picture brought to outWidth x outHeight, each taken from the
		/// source pixel nearest to its centre.
		/// </summary>
		internal Bitmap(byte[] pixels, int width, int height, int outWidth, int outHeight)
		{
			Width = outWidth;
			Height = outHeight;
			_pixels = new byte[outWidth * outHeight * 4];
			for (var y = 0; y < outHeight; y++)
			{
				for (var x = 0; x < outWidth; x++)
				{
					var source = (2L * y + 1) * height / (2 * outHeight) * width + (2L * x + 1) * width / (2 * outWidth);
					Buffer.BlockCopy(pixels, (int)source * 4, _pixels, (y * outWidth + x) * 4, 4);
				}
			}
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		public Config GetConfig()
		{
			return Config.Argb8888;
		}

		/// <summary>
		/// The pixels stay at the address given until UnlockPixels.
		/// </summary>
		public IntPtr LockPixels()
		{
			if (!_locked.IsAllocated)
			{
				_locked = GCHandle.Alloc(_pixels, GCHandleType.Pinned);
			}
			return _locked.AddrOfPinnedObject();
		}

		public void UnlockPixels()
		{
			if (_locked.IsAllocated)
			{
				_locked.Free();
			}
		}

		/// <summary>
		/// The source itself when it has the size already, as on Android; else a copy scaled to the
		/// nearest pixel (filter is not applied).
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (src == null)
			{
				throw new ArgumentNullException("src");
			}
			if (src.Width == dstWidth && src.Height == dstHeight)
			{
				return src;
			}
			return new Bitmap(src._pixels, src.Width, src.Height, dstWidth, dstHeight);
		}

		[Register("android/graphics/Bitmap$Config")]
		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Alpha8 = new Config();
			public static readonly Config Argb4444 = new Config();
			public static readonly Config Argb8888 = new Config();
			public static readonly Config Rgb565 = new Config();

			private Config()
			{
			}
		}
	}

	public static class BitmapFactory
	{
		[Register("android/graphics/BitmapFactory$Options")]
		public class Options : Java.Lang.Object
		{
			public bool InInputShareable { get; set; }
			public bool InPurgeable { get; set; }
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		/// <summary>
		/// InJustDecodeBounds reads only the size; InSampleSize, rounded down to a power of 2, keeps one
		/// pixel in so many each way. OutWidth and OutHeight are the bitmap's size (the image's, when
		/// only the bounds are read). Undecodable data gives null and -1 for the size, as on Android.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			opts = opts ?? new Options();
			opts.OutWidth = opts.OutHeight = -1;
			var data = new MemoryStream();
			stream.CopyTo(data);
			data.Position = 0;
			var info = ImageInfo.FromStream(data);
			if (info == null)
			{
				return null;
			}
			var sample = 1;
			while (!opts.InJustDecodeBounds && sample * 2 <= opts.InSampleSize)
			{
				sample *= 2;
			}
			var width = Math.Max(info.Value.Width / sample, 1);
			var height = Math.Max(info.Value.Height / sample, 1);
			if (opts.InJustDecodeBounds)
			{
				opts.OutWidth = width;
				opts.OutHeight = height;
				return null;
			}
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data.ToArray(), ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return null;
			}
			var pixels = image.Data;
			for (var i = 0; i < pixels.Length; i += 4)
			{
				for (var c = 0; c < 3; c++)
				{
					pixels[i + c] = (byte)((pixels[i + c] * pixels[i + 3] + 127) / 255);
				}
			}
			opts.OutWidth = width;
			opts.OutHeight = height;
			return new Bitmap(pixels, image.Width, image.Height, width, height);
		}
	}

	[Register("android/graphics/Rect")]
	public sealed class Rect : Java.Lang.Object
	{
	}
}
