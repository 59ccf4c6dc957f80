/*
 * Gets a texture for a download task, reusing a ready file recorded for the same URL, or else
 * clearing old files under the task's id and downloading anew.
 */
using System;
using System.Threading.Tasks;
using Pulse;
using Pulse.Graphics;

namespace BelviRen.Downloading.Icons
{
    public static class ImageLoaderExtensions
    {
        public static Task<Texture2D> GetImageSafe(this IImageLoader imageLoader, DownloadTask downloadTask)
        {
            var url = downloadTask.Uri;
            // Called before the try, so an exception thrown here is not turned into null.
            var existingDownload = imageLoader.FindIconByUrl(url);
            try
            {
                if (existingDownload != null)
                {
                    return existingDownload;
                }
                imageLoader.RemoveSimilarDownloads(downloadTask);
                return imageLoader.GetIcon(downloadTask);
            }
            catch (Exception)
            {
                // Synchronous exceptions yield a null task; failures inside a returned task are
                // not caught here.
                return null;
            }
        }
    }
}
