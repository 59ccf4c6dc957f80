/*
 * Hands out the next IDownloadTask to process.
 */
namespace BelviRen.Downloading
{
    public interface IDownloadQueue
    {
        IDownloadTask GetNextTask();
    }
}
