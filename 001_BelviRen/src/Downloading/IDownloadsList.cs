/*
 * Keyed list that stores a task and its DownloadState per DownloadId. Get follows the try pattern,
 * returning a bool and passing the task and state out.
 */
using System.Collections.Generic;

namespace BelviRen.Downloading
{
    public interface IDownloadsList
    {
        void Put(DownloadId downloadId, IDownloadTask downloadTask, DownloadState state);

        bool Get(DownloadId downloadId, out IDownloadTask downloadTask, out DownloadState state);

        void RemoveRecord(DownloadId downloadId);

        IEnumerable<DownloadId> GetAll();
    }
}
