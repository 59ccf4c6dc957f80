/*
 * Callbacks for a task that completed or failed.
 */
namespace BelviRen.Downloading
{
    public interface IDownloadWatcher
    {
        void OnDownloadComplete(IDownloadTask downloadTask);
        
        void OnDownloadFailed(IDownloadTask downloadTask);
    }
}
