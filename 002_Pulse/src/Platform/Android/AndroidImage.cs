/*
 * Wraps an Android Bitmap as an engine Image whose pixels stay locked for the wrapper's whole
 * lifetime. CreateImage decodes a seekable stream, optionally downsampling it and then scaling it
 * to an exact size. It returns null for undecodable data or bitmaps without a config. The getters
 * read size, format and the locked pixel pointer, and Dispose unlocks and frees the bitmap.
 */
using System;
using System.IO;
using Android.Graphics;
using Pulse.Graphics;
using Pulse.Images;

namespace Pulse.Platform.Android
{
	internal class AndroidImage : Image
	{
		private readonly Bitmap _bitmap;
		private readonly IntPtr _pointer;

		public AndroidImage(Bitmap bitmap)
		{
			_bitmap = bitmap;
			// The pointer stays valid until Dispose unlocks the pixels.
			_pointer = bitmap.LockPixels();
		}

		public static AndroidImage CreateImage(Stream st, ImageOption option)
		{
			AndroidImage image = null;
			using (var opt = new BitmapFactory.Options {InInputShareable = true, InPurgeable = true})
			{
				Bitmap bitmap;
				if(option.Scale)
				{
					opt.InJustDecodeBounds = true;
					BitmapFactory.DecodeStream(st, null, opt);
					// Integer division picks the sample factor: a 1000x800 source into 300x400
					// gives 3 and 2, and the smaller, 2, keeps the decoded bitmap at least as
					// large as the target (500x400).
					var widthScale = opt.OutWidth/option.OutWidth;
					var heightScale = opt.OutHeight/option.OutHeight;
					opt.InSampleSize = widthScale < heightScale ? widthScale : heightScale;
					opt.InJustDecodeBounds = false;
					// The bounds-only pass has consumed the stream, so it must be rewound before
					// the real decode.
					st.Seek(0, SeekOrigin.Begin);
					var sampledImage = BitmapFactory.DecodeStream(st, null, opt);
					bitmap = Bitmap.CreateScaledBitmap(sampledImage, option.OutWidth, option.OutHeight, false);
					if(bitmap != sampledImage)
					{
						sampledImage.Dispose();
					}
				}
				else
				{
					bitmap = BitmapFactory.DecodeStream(st, null, opt);
				}
				if(bitmap != null)
				{
					if(bitmap.GetConfig() != null)
					{
						image = new AndroidImage(bitmap);
					}
					else
					{
						bitmap.Dispose();
					}
				}
			}
			return image;
		}

		public override bool PremultipliedAlpha
		{
			get { return true; }
		}

		public override SurfaceFormat GetFormat()
		{
			// Configs not matched below fall back to Rgba8888.
			var format = SurfaceFormat.Rgba8888;
			var config = _bitmap.GetConfig();
			if(config == Bitmap.Config.Argb8888)
			{
				format = SurfaceFormat.Rgba8888;
			}
			else if(config == Bitmap.Config.Argb4444)
			{
				format = SurfaceFormat.Rgba4444;
			}
			else if(config == Bitmap.Config.Rgb565)
			{
				format = SurfaceFormat.Rgb565;
			}
			else if(config == Bitmap.Config.Alpha8)
			{
				format = SurfaceFormat.Alpha;
			}
			return format;
		}

		public override int GetWidth()
		{
			return _bitmap.Width;
		}

		public override int GetHeight()
		{
			return _bitmap.Height;
		}

		public override IntPtr GetData()
		{
			return _pointer;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				_bitmap.UnlockPixels();
				_bitmap.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
