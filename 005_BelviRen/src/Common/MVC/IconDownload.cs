/*
 * Pairs a download task with the model whose Icon its result fills.
 */
using BelviRen.Downloading;


namespace BelviRen.Common.MVC {
	public struct IconDownload {
		public readonly IDownloadTask DownloadTask;
		public readonly IconModelBase Model;

		public IconDownload(IDownloadTask downloadTask, IconModelBase model)
		{
			DownloadTask = downloadTask;
			Model = model;
		}
	}
}
