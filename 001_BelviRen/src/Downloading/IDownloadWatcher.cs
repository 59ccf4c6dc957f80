/*
 * Callbacks a watcher receives when a given download task completes or fails.
 */
using Pulse.Assets;

namespace BelviRen.Downloading
{
    /// <summary>
    /// Interface for watchers.
    /// </summary>
    public interface IDownloadWatcher
    {
        void OnDownloadComplete(IDownloadTask downloadTask);

        void OnDownloadFailed(IDownloadTask downloadTask);
    }
}
