/*
 * Controls a batch of downloads through Start and Stop, with an IsRunning flag.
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
