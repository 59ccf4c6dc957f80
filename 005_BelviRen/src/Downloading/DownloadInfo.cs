namespace BelviRen.Downloading
{
    /// <summary>
    /// The task recorded under a download id and its state; Task is null when nothing is recorded.
    /// </summary>
    public class DownloadInfo
    {
        public DownloadInfo(IDownloadTask task, DownloadState state)
        {
            Task = task;
            State = state;
        }

        public IDownloadTask Task { get; private set; }
        public DownloadState State { get; private set; }
    }
}
