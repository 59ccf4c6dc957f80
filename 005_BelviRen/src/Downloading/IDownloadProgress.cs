/*
 * Tracks one download between StartTracking and StopTracking. Events report completion, progress
 * as a pair of ints, pause and failure.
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
