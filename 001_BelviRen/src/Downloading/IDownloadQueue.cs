namespace BelviRen.Downloading
{
    /// <summary>
    /// Interface for download queue.
    /// </summary>
    public interface IDownloadQueue
    {
        /// <summary>
        /// Returns next task. If returns null, the queue is empty.
        /// </summary>
        /// <returns>Task or null.</returns>
        IDownloadTask GetNextTask();
    }
}
