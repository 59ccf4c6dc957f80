/*
 * Returns a ready image found by URL; otherwise it clears the same-id record and files and then
 * downloads it, returning null if that step throws.
 */
using System;
using System.Threading.Tasks;
using Pulse.Graphics;

namespace BelviRen.Downloading.Icons
{
	public static class ImageLoaderExtensions
	{
		public static Task<Texture2D> GetImageSafe(this IImageLoader imageLoader, DownloadTask downloadTask)
		{
			var iconTask = imageLoader.FindIconByUrl(downloadTask.Uri);
			try
			{
				if (iconTask != null)
				{
					return iconTask;
				}

				imageLoader.RemoveSimilarDownloads(downloadTask);
				return imageLoader.GetIcon(downloadTask);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
