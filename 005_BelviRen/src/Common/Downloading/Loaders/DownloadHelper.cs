/*
 * Wraps the download manager with the checks the popup loaders need. It reports whether a task's
 * resource is fully downloaded, starts or restarts a download while clearing stale files, and
 * turns tracker events into an awaitable Task. A download slot can hold a different task for the
 * same id; the helper treats that task as stale and removes its record and file before starting
 * the new one.
 */
using System;
using System.Threading.Tasks;
using MetroLog;
using BelviRen.Downloading;
using BelviRen.Social.Services;

namespace BelviRen.Common.Downloading.Loaders
{
    public class DownloadHelper
    {
        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger(typeof(DownloadHelper));

        private readonly IDownloadManager _downloadManager;
        private readonly ILocalFileSystem _localFileSystem;

        public DownloadHelper(IDownloadManager downloadManager, ILocalFileSystem localFileSystem)
        {
            _downloadManager = downloadManager;
            _localFileSystem = localFileSystem;
        }

        public Task GetDownloadTask(IDownloadTask download)
        {
			var tracker = new DownloadTracker(_downloadManager, download);

            var res = new TaskCompletionSource<bool>();
            
            // The returned task never faults. Completion gives true; failure removes the download
            // and its file and gives false, so awaiting callers must check the outcome themselves.
            tracker.Completed += () =>
            {
                res.SetResult(true);
            };

            tracker.Failed += () =>
            {
                RemoveDownloadingResource(download);
                res.TrySetResult(false);
            };
            // Handlers are attached before tracking starts so an event raised at once is not
            // missed.
            tracker.StartTracking();

            return res.Task;
        }

        public bool IsLoaded(IDownloadTask downloadTask)
        {
            var info = _downloadManager.GetDownloadInfo(downloadTask);
            // A different task in the slot means the requested resource is not what was
            // downloaded, even if that other download completed.
            if (info.Task != null && !info.Task.Equals(downloadTask))
            {
                Log.Info("IsLoaded=false for downloadTask {0} " + Environment.NewLine +
                    "Because exists download task {1}", downloadTask, info.Task);
                return false;
            }
            if (info.State == DownloadState.Completed)
            {
                return true;
            }
            Log.Info("IsLoaded=false for downloadTask {0} because downloadsstate ={1}", downloadTask, info.State);
            return false;
        }

        public void RemoveDownloadingResource(IDownloadTask downloadTask)
        {
            RemoveDownload(downloadTask);
            RemoveFileResource(downloadTask);
        }

        public bool StartDownloadingResource(IDownloadTask downloadTask)
        {
            var downloadInfo = _downloadManager.GetDownloadInfo(downloadTask);
            // There are three cases. A different task in the slot has its record and file removed,
            // then falls through to a fresh start. The same task already downloading or completed
            // returns false and touches nothing. Any other state deletes a leftover file at the
            // destination, starts the download and returns true.
            if (downloadInfo.Task != null && !downloadInfo.Task.Equals(downloadTask))
            {
                Log.Info("StartDownloadingResource removing download for downloadTask {0} " + Environment.NewLine +
                    "Because exists download task {1}", downloadTask, downloadInfo.Task);
                RemoveDownload(downloadInfo.Task);
                RemoveFileResource(downloadInfo.Task);
            }
            else if (downloadInfo.State == DownloadState.Downloading || downloadInfo.State == DownloadState.Completed)
            {
                Log.Info("StartDownloadingResource found existing download for downloadTask {0} of stat {1}" + Environment.NewLine +
                         "Because exists download task {2}", downloadTask, downloadInfo.State, downloadInfo.Task);
                return false;
            }
            RemoveFileResource(downloadTask);
            StartDownload(downloadTask);
            return true;
        }

        private void StartDownload(IDownloadTask downloadTask)
        {
            _downloadManager.StartDownload(downloadTask);
        }

        private void RemoveDownload(IDownloadTask downloadTask)
        {
            if(downloadTask != null && downloadTask.Id != null)
            {
                _downloadManager.RemoveDownload(downloadTask);
            }
        }

        private void RemoveFileResource(IDownloadTask task)
        {
            // Null tasks are ignored and any file system error is swallowed, so cleanup never
            // interrupts the caller.
            try
            {
                if (task == null)
                {
                    return;
                }
                var file = _localFileSystem.GetFile(task.Destination);
                if (file.Exists)
                {
                    file.Delete();
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
