/*
 * Records each completed download in the download history, keyed by the task's Id, while failed
 * downloads are left unrecorded.
 */
using System.Security.Cryptography;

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
            // A repeated Id is passed to Put again, so how duplicates are handled depends on the
            // history implementation.
            _downloadHistory.Put(downloadTask.Id, downloadTask);
        }

        public void OnDownloadFailed(IDownloadTask downloadTask)
        {

        }
    }
}
