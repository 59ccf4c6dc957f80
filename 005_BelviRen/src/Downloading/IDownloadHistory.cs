/*
 * Records download tasks keyed by DownloadId. Put accepts any IDownloadTask, yet ListRecords
 * yields the concrete DownloadTask type.
 */
using System.Collections.Generic;

namespace BelviRen.Downloading
{
    public interface IDownloadHistory
    {
        bool ContainsRecord(DownloadId downloadId);

        void Put(DownloadId downloadId, IDownloadTask downloadTask);

        IDownloadTask Get(DownloadId downloadId);

        void RemoveRecord(DownloadId downloadId);

        IEnumerable<DownloadTask> ListRecords();
    }
}
