/*
 * Runs downloads from a queue with at most a fixed number in flight. Start subscribes to the
 * download manager's state events and fills the free slots. Each completion or failure of one of
 * its own tasks removes that task from the manager and the running list, notifies the watcher and
 * refills the slots. When the queue has nothing more and no task is running, it stops itself,
 * which also unsubscribes from the manager.
 */
using System.Collections.Generic;
using Pulse.Scene;
using BelviRen.Utils;

namespace BelviRen.Downloading
{
    public class BatchDownloader : IBatchDownloader
    {
        private readonly IDownloadManager _downloadManager;
        private readonly IDownloadQueue _downloadQueue;
        private readonly IDownloadWatcher _downloadWatcher;
        private readonly int _simultaneousDownloads;

        private readonly List<IDownloadTask> _runningDownloads;

        public BatchDownloader(IDownloadManager downloadManager, IDownloadQueue downloadQueue, IDownloadWatcher downloadWatcher, int simultaneousDownloads)
        {
            _downloadManager = downloadManager;
            _downloadQueue = downloadQueue;
            _downloadWatcher = downloadWatcher;
            _simultaneousDownloads = simultaneousDownloads;
            _runningDownloads = new List<IDownloadTask>();
        }

        private void OnDownloadStateChanged(DownloadStateChangedArgs obj)
        {
            // Events for tasks this batch did not start, and states other than Completed, Failed
            // and NotFound, are ignored. The list is checked under the lock, which is released
            // before the handlers take it again.
            bool isOwnTask;
            lock (_runningDownloads)
            {
                isOwnTask = _runningDownloads.Contains(obj.Task);
            }
            if (obj.State == DownloadState.Completed && isOwnTask)
            {
                OnComplete(obj.Task);
            }
            else if ((obj.State == DownloadState.Failed || obj.State == DownloadState.NotFound) && isOwnTask)
            {
                OnFailed(obj.Task);
            }
        }

        private void OnComplete(IDownloadTask task)
        {
            _downloadManager.RemoveDownload(task);

            lock (_runningDownloads)
            {
                _runningDownloads.Remove(task);
            }

            _downloadWatcher.OnDownloadComplete(task);
            RunNextDownloads();
        }

        private void OnFailed(IDownloadTask task)
        {
            _downloadManager.RemoveDownload(task);

            lock (_runningDownloads)
            {
                _runningDownloads.Remove(task);
            }

            _downloadWatcher.OnDownloadFailed(task);
            RunNextDownloads();
        }

        private void StartDownload(IDownloadTask nextTask)
        {
            _downloadManager.StartDownload(nextTask);
        }

        public void Start()
        {
            IsRunning = true;
            _downloadManager.DownloadStateChanged += OnDownloadStateChanged;
            RunNextDownloads();
        }

        public bool IsRunning { get; private set; }

        private void RunNextDownloads()
        {
            lock (_runningDownloads)
            {
                // With a limit of zero or less the loop never runs, so nothing starts and Stop is
                // not reached from here.
                while (_runningDownloads.Count < _simultaneousDownloads)
                {
                    var nextTask = GetNextTask();
                    if (nextTask == null)
                    {
                        if (_runningDownloads.Count == 0)
                        {
                            // Stop takes the same lock again; C# locks are reentrant for the
                            // holding thread, so this does not block.
                            Stop();
                        }
                        break;
                    }

                    StartDownload(nextTask);
                    _runningDownloads.Add(nextTask);
                }
            }
        }

        public void Stop()
        {
            IsRunning = false;
            _downloadManager.DownloadStateChanged -= OnDownloadStateChanged;

            lock (_runningDownloads)
            {
                // Each unfinished task is stopped in the manager before the list is cleared, so a
                // later Start begins with no slots taken.
                foreach (var task in _runningDownloads)
                {
                    _downloadManager.StopDownload(task);
                }
                _runningDownloads.Clear();
            }
        }

        private IDownloadTask GetNextTask()
        {
            return _downloadQueue.GetNextTask();
        }
    }
}
