/*
 * Runs downloads from a queue with at most _simultaneousDownloads active at once. Start subscribes
 * to the manager's state events and fills the free slots. Each completion or failure of a task
 * this class started removes it, notifies the watcher and refills. When the queue is empty and
 * nothing is running, the object stops itself. The running list is locked on every access after
 * construction.
 */
using System.Collections.Generic;

namespace BelviRen.Downloading
{
    public class BatchDownloader : IBatchDownloader
    {
        private readonly IDownloadManager _downloadManager;
        private readonly IDownloadQueue _downloadQueue;
        private readonly IDownloadWatcher _downloadWatcher;
        private readonly int _simultaneousDownloads;
        private readonly List<IDownloadTask> _runningDownloads;

        public BatchDownloader(IDownloadManager downloadManager, IDownloadQueue downloadQueue, IDownloadWatcher downloadWatcher,
            int simultaneousDownloads)
        {
            _downloadManager = downloadManager;
            _downloadQueue = downloadQueue;
            _downloadWatcher = downloadWatcher;
            _simultaneousDownloads = simultaneousDownloads;
            _runningDownloads = new List<IDownloadTask>();
        }

        /// <summary>
        /// Events for tasks this instance did not start are ignored, as are states other than
        /// Completed, Failed and NotFound.
        /// </summary>
        private void OnDownloadStateChanged(DownloadStateChangedArgs obj)
        {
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

        /// <summary>
        /// The task is dropped from the manager and the running list before the watcher is called.
        /// The freed slot is then refilled.
        /// </summary>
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
        
        /// <summary>
        /// NotFound is handled the same as Failed. Both end here and free a slot for the next
        /// queued task.
        /// </summary>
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
            IDownloadTask nextTask;

            lock (_runningDownloads)
            {
                // Pulls tasks until the slots are full or the queue returns null. For example,
                // with 3 slots and 5 queued tasks, the first call starts 3 and each finish starts
                // one more until none are left.
                while (_runningDownloads.Count < _simultaneousDownloads)
                {
                    nextTask = GetNextTask();
    
                    if (nextTask == null)
                    {
                        // Stops only when nothing is running either, so tasks still in flight keep
                        // their event subscription. A limit of zero or less never enters the loop,
                        // so it never stops here.
                        if (_runningDownloads.Count == 0)
                        {
                            Stop();
                        }
                        break;
                    }
                    StartDownload(nextTask);
                    _runningDownloads.Add(nextTask);
                }
            }
        }

        /// <summary>
        /// Can run inside RunNextDownloads' lock; re-entering the same lock on one thread is
        /// allowed. It unsubscribes before stopping the remaining tasks and clearing the list.
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
            _downloadManager.DownloadStateChanged -= OnDownloadStateChanged;
            lock (_runningDownloads)
            {
                foreach (var downloadTask in _runningDownloads)
                {
                    _downloadManager.StopDownload(downloadTask);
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
