/*
 * Declares DownloadState and a manager contract that starts, stops, removes, pauses and resumes
 * downloads. It reports per-task state and DownloadInfo, lists downloads by a type string, and
 * raises DownloadStateChanged.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Downloading
{
    public enum DownloadState
    {
        /// <summary>
        /// Unknown comes first, so an unset DownloadState equals Unknown.
        /// </summary>
        Unknown,
        Failed,
        NotFound,
        Downloading,
        Suspended,
        Completed,
    }

    public interface IDownloadManager
    {
        event Action<DownloadStateChangedArgs> DownloadStateChanged;

        void StartDownload(IDownloadTask downloadTask);

        void StopDownload(IDownloadTask downloadTask);

        DownloadState GetDownloadState(IDownloadTask download);

        void RemoveDownload(IDownloadTask task);

        void ResumeAll();

        void PauseAll();

        /// <summary>
        /// GetDownloadInfo is overloaded, once by task and once by DownloadId.
        /// </summary>
        DownloadInfo GetDownloadInfo(IDownloadTask task);

        List<DownloadInfo> GetDownloadsByType(string downloadType);

        DownloadInfo GetDownloadInfo(DownloadId downloadId);
    }
}
