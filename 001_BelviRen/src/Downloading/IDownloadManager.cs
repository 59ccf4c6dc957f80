/*
 * Starts, stops and removes individual download tasks and reports each task's DownloadState. It
 * pauses or resumes all downloads at once and raises DownloadStateChanged with the details of a
 * change.
 */
using System;
using Pulse.Assets;
using Pulse.FileSystemManager;
using Pulse.Http;

namespace BelviRen.Downloading
{
    public interface IDownloadManager
    {
        event Action<DownloadStateChangedArgs> DownloadStateChanged;

        void StartDownload(IDownloadTask downloadTask);

        void StopDownload(IDownloadTask downloadTask);

        DownloadState GetDownloadState(IDownloadTask download);

        void RemoveDownload(IDownloadTask task);

        void ResumeAll();

        void PauseAll();
    }
}
