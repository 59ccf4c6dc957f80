/*
 * Record store of download tasks keyed by DownloadId, with check, put, get and remove for single
 * records. ListRecords yields concrete DownloadTask values, while Put and Get use IDownloadTask.
 */
using System.Collections.Generic;
using Pulse.Assets;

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
