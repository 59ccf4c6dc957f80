/*
 * Downloads icons for models shown in a scrolling list and pushes them into the list's model in
 * batches. ScrollIconDownloader builds one task per model, drops models whose task is null, and
 * starts a batch downloader that pulls tasks from a ScrollIconDownloadWatcher and reports results
 * back to it. The watcher gathers finished downloads under a lock. Once five are ready, or every
 * distinct task has finished or failed, it hands a copy to ContextMarshaller.MarshalAsync, which
 * sets each model's icon and asks the scroll model to update it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Graphics;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;

namespace BelviRen.Common.MVC
{
    public struct IconDownload
    {
        public readonly IDownloadTask DownloadTask;
        public readonly IconModelBase Model;

        public IconDownload(IDownloadTask downloadTask, IconModelBase model)
        {
            DownloadTask = downloadTask;
            Model = model;
        }
    }
    

    public abstract class IconModelBase : ModelBase
    {
        protected IconModelBase(string id) : base(id)
        {
        }

        public Texture2D Icon { get; set; }
    }

    public class ScrollIconDownloader
    {
        private readonly Game _game;
        private readonly IUserAvatarProvider _userAvatarProvider;
        private IBatchDownloader _downloader;

        public ScrollIconDownloader(Game game, IUserAvatarProvider userAvatarProvider)
        {
            _game = game;
            _userAvatarProvider = userAvatarProvider;
        }

        public void StartIconDownloads(IEnumerable<IconModelBase> friendsToLoadIcons, IUpdatableScrollModel scrollModel,
            Func<IconModelBase, DownloadTask> taskCreator)
        {
            var downloads = friendsToLoadIcons
                .Select(friend => new IconDownload(taskCreator(friend), friend))
                .Where(download => download.DownloadTask != null).ToList();

            // The avatar provider serves as the watcher's image loader as well as the source of
            // the batch downloader.
            var watcher = new ScrollIconDownloadWatcher(_game, _userAvatarProvider, scrollModel, downloads, 5);

            // Any running downloader is stopped before it is replaced.
            StopDownloadsIfNeeded();
            _downloader = _userAvatarProvider.StartBatchDownloader(watcher, watcher, 3);

            _downloader.Start();
        }

        public void StopDownloadsIfNeeded()
        {
            if (_downloader != null && _downloader.IsRunning)
            {
                // A downloader that is not running stays in the field and is simply overwritten by
                // the next StartIconDownloads.
                _downloader.Stop();
                _downloader = null;
            }
        }
    }


    public class ScrollIconDownloadWatcher : IDownloadQueue, IDownloadWatcher
    {
        private readonly Game _game;
        private readonly IReadOnlyList<IconDownload> _downloads;
        private readonly IImageLoader _imageLoader;
        private readonly IUpdatableScrollModel _scrollModel;
        private readonly int _updateBatchSize;
        private int _completedCount;
        private readonly List<IconDownload> _completed = new List<IconDownload>();
        private readonly Dictionary<IDownloadTask, List<IconModelBase>> _taskModelDict = new Dictionary<IDownloadTask, List<IconModelBase>>();
        private int _currentIndex = -1;

        public ScrollIconDownloadWatcher(Game game, IImageLoader imageLoader, IUpdatableScrollModel scrollModel,
            List<IconDownload> downloads, int updateBatchSize)
        {
            _game = game;
            _imageLoader = imageLoader;
            _scrollModel = scrollModel;
            _downloads = downloads;
            _updateBatchSize = updateBatchSize;
            // Several models may share one task and are grouped under it, so the dictionary's
            // count is the number of distinct tasks, which UpdateIfNeeded uses as the total.
            foreach (var download in _downloads)
            {
                if (_taskModelDict.ContainsKey(download.DownloadTask))
                {
                    _taskModelDict[download.DownloadTask].Add(download.Model);
                }
                else
                {
                    _taskModelDict[download.DownloadTask] = new List<IconModelBase> { download.Model };
                }
            }
        }

        public void OnDownloadComplete(IDownloadTask downloadTask)
        {
            System.Threading.Interlocked.Increment(ref _completedCount);
            // Unknown tasks still count as completed but add nothing and trigger no flush.
            if(!_taskModelDict.ContainsKey(downloadTask))
                return;
            lock (_completed)
            {
                _completed.AddRange(_taskModelDict[downloadTask].Select(model => new IconDownload(downloadTask, model)));
                UpdateIfNeeded(System.Threading.Volatile.Read(ref _completedCount));
            }
        }

        private void UpdateIfNeeded(int completedCount)
        {
            // Flushes at the batch size or once every task has finished; for 12 models with 12
            // distinct tasks and batch size 5 it flushes after 5, 10 and 12 completions.
            if (_completed.Count >= _updateBatchSize || completedCount >= _taskModelDict.Count)
            {
                // The batch is copied because the marshalled update may run after _completed has
                // been cleared or refilled.
                var updateBatch = new IconDownload[_completed.Count];
                _completed.CopyTo(updateBatch);
                ContextMarshaller.MarshalAsync(_game, () => UpdateScrollModel(updateBatch));
                _completed.Clear();
            }
        }

        private void UpdateScrollModel(IReadOnlyList<IconDownload> completed)
        {
            foreach (IconDownload download in completed)
            {
                var icon = _imageLoader.TryGetIcon(download.DownloadTask);
                download.Model.Icon = icon;
                _scrollModel.UpdateModel(download.Model);
            }
        }

        public void OnDownloadFailed(IDownloadTask downloadTask)
        {
            // Failures count toward the total too, so the final flush still happens when the last
            // task fails.
            int completedCount = System.Threading.Interlocked.Increment(ref _completedCount);
            lock (_completed)
            {
                UpdateIfNeeded(completedCount);
            }
        }

        public IDownloadTask GetNextTask()
        {
            // Each caller gets a distinct position, and null is returned once every entry has been
            // handed out; a task shared by several models appears once per model.
            int i = System.Threading.Interlocked.Increment(ref _currentIndex);
            if (i >= _downloads.Count)
            {
                return null;
            }
            return _downloads[i].DownloadTask;
        }
    }
}
