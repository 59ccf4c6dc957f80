/*
 * A downloader that is started and stopped as a whole and reports whether it is running.
 */
namespace BelviRen.Downloading
{
    public interface IBatchDownloader
    {
        void Start();
        void Stop();
        bool IsRunning { get; }
    }
}
