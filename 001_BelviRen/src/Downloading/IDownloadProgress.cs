/*
 * Progress tracker for one download, switched on and off by StartTracking and StopTracking. It
 * raises events for completion, pause and failure, and a progress event carrying two ints.
 */
using System;

namespace BelviRen.Downloading
{
    public interface IDownloadProgress
    {
        DownloadState GetDownloadState();

        event Action Completed;

        event Action<int, int> Progressed;

        event Action Paused;

        event Action Failed;

        void StartTracking();

        void StopTracking();
    }
}
