/*
 * Writes each completed download task into the given download history under the task's id; failed
 * downloads are ignored, so this watcher adds only successful ones.
 */
namespace BelviRen.Downloading
{
    public class HistoryKeeperDownloadWatcher : IDownloadWatcher
    {
        private readonly IDownloadHistory _downloadHistory;

        public HistoryKeeperDownloadWatcher(IDownloadHistory downloadHistory)
        {
            _downloadHistory = downloadHistory;
        }

        public void OnDownloadComplete(IDownloadTask downloadTask)
        {
            _downloadHistory.Put(downloadTask.Id, downloadTask);
        }

        public void OnDownloadFailed(IDownloadTask downloadTask)
        {
        }
    }
}
