/*
 * Concrete icon provider whose download history is injected, so the history it reads and writes is
 * whatever instance the caller supplies.
 */
using System.Net.Http;
using Pulse.Graphics;
using Pulse.Renderers;
using Pulse.Content;
using Pulse.Scene;
using Pulse.Storage;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Downloading;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace  BelviRen.Downloading.Icons
{
    public class ImageLoader : IconProviderBase, IImageLoader
    {
        
        /// <summary>
        /// Returned by the overridden DownloadHistory property; every record the base class reads,
        /// writes or removes goes to this instance.
        /// </summary>
        private readonly IDownloadHistory _downloadHistory;


        public ImageLoader(Pulse.Game game, IDownloadManager downloadManager, ILocalFileSystem localFileSystem, IDownloadHistory downloadHistory, ISilentCrashTracker silentCrashTracker) : base(game, downloadManager, localFileSystem, silentCrashTracker)
        {
            _downloadHistory = downloadHistory;
        }

        protected override IDownloadHistory DownloadHistory
        {
            get
            {
                return _downloadHistory;
            }
        }
    }
}
