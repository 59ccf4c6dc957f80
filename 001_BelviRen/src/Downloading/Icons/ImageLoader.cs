/*
 * Icon provider that uses the download history passed to its constructor, so image downloads are
 * looked up and recorded there rather than in a fixed store.
 */
using Pulse;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Social.Services;

namespace BelviRen.Downloading.Icons
{
	public class ImageLoader : IconProviderBase, IImageLoader
	{
		private readonly IDownloadHistory _downloadHistory;

		public ImageLoader(Game game, IDownloadManager downloadManager, ILocalFileSystem localFileSystem, IDownloadHistory downloadHistory, ISilentCrashTracker silentCrashTracker) : base(game, downloadManager, localFileSystem, silentCrashTracker)
		{
			_downloadHistory = downloadHistory;
		}

		protected override IDownloadHistory DownloadHistory
		{
			get { return _downloadHistory; }
		}
	}
}
