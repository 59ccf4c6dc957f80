/*
 * Decodes JPEG, PNG and GIF streams through Android bitmaps, rewinding after the format check.
 * Other formats, or a null native result, fall back to the base provider.
 */
using System.IO;
using Pulse.Images;
using Pulse.Media;

namespace Pulse.Platform.Android
{
	internal class AndroidImageProvider : DefaultImageProvider
	{
		public AndroidImageProvider() { }

		public override Image Decode(Stream stream, ImageOption option)
		{
			stream.Seek(0, SeekOrigin.Begin);
			if(Image.JpegCompatible(stream) || Image.PngCompatible(stream) || Image.GifCompatible(stream))
			{
				stream.Seek(0, SeekOrigin.Begin);
				var image = AndroidImage.CreateImage(stream, option);
				if(image != null)
				{
					return image;
				}
			}
			return base.Decode(stream, option);
		}
	}
}
