// Stands in for android.graphics of Xamarin's Mono.Android: Point, the pixel Format and the bitmap
// types. This device has no image codec, so BitmapFactory decodes nothing and answers null, as
// Android does for data it cannot decode.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Graphics
{
	public enum Format
	{
		Unknown = 0,
		Rgba8888 = 1,
		Rgbx8888 = 2,
		Rgb888 = 3,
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
		private Bitmap()
		{
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		public Config GetConfig()
		{
			return null;
		}

		public IntPtr LockPixels()
		{
			return IntPtr.Zero;
		}

		public void UnlockPixels()
		{
		}

		/// <summary>
		/// Scales a bitmap; with none to scale there is nothing to make.
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (src == null)
			{
				throw new ArgumentNullException("src");
			}
			return src;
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
		/// Undecodable data gives null and -1 for the size, as on Android.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			if (opts != null)
			{
				opts.OutWidth = -1;
				opts.OutHeight = -1;
			}
			return null;
		}
	}

	[Register("android/graphics/Rect")]
	public sealed class Rect : Java.Lang.Object
	{
	}
}
