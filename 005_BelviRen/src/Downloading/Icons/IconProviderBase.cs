/*
 * Turns download tasks into textures or scene nodes, loading the file already on disk when the
 * download history holds a matching record and otherwise downloading it first. The history comes
 * from a subclass through an abstract property, and successful downloads are written to it before
 * their files are loaded. Loading goes through content managers cached per destination directory.
 * Records that no longer match or whose files fail to load are removed and their files deleted.
 * Disposing releases every cached content manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Pulse;
using BelviRen.Common.Downloading.Icons;
using BelviRen.Common.Portable.Social.Analytics;
using Pulse.Graphics;
using Pulse.Renderers;
using Pulse.Content;
using Pulse.Scene;
using Pulse.Storage;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace BelviRen.Downloading.Icons
{
    public abstract class IconProviderBase : IDisposable
    {
        private readonly Game _game;
        private readonly IDownloadManager _downloadManager;
        private readonly ILocalFileSystem _localFileSystem;
        private readonly ISilentCrashTracker _silentCrashTracker;
        /// <summary>
        /// Keyed by the raw destination directory, before variables such as $CACHE are substituted;
        /// access in GetContentManager is locked.
        /// </summary>
        private readonly Dictionary<string, IContentManager> _contentCache = new Dictionary<string, IContentManager>();

        protected IconProviderBase(Game game, IDownloadManager downloadManager, ILocalFileSystem localFileSystem, ISilentCrashTracker silentCrashTracker)
        {
            _game = game;
            _downloadManager = downloadManager;
            _localFileSystem = localFileSystem;
            _silentCrashTracker = silentCrashTracker;
        }


        /// <summary>
        /// Returns null when no usable record exists; never starts a download.
        /// </summary>
        public Texture2D TryGetIcon(IDownloadTask download)
        {
            return TryGetExistingResource(download, LoadTexture);
        }

        public Node TryGetIconNode(IDownloadTask download)
        {
            return TryGetExistingResource(download, LoadTextureRenderer);
        }

        /// <summary>
        /// Downloads only when no usable file is recorded; the task completes with null if the
        /// download fails.
        /// </summary>
        public Task<Texture2D> GetIcon(IDownloadTask download)
        {
            return StartDownloading(download, LoadTexture);
        }

        public Task<Node> GetIconNode(IDownloadTask download)
        {
            return StartDownloading(download, LoadTextureRenderer);
        }

        private async Task<TResult> StartDownloading<TResult>(IDownloadTask download, Func<IDownloadTask, TResult> loader) 
        {
            var res = TryGetExistingResource(download, loader);
            if (res != null)
            {
                return res;
            }

            // Both handlers are attached before StartTracking is called, so neither outcome can be
            // reported to a tracker with no subscribers.
            _downloadManager.StartDownload(download);
            var tracker = new DownloadTracker(_downloadManager, download);
            var tcs = new TaskCompletionSource<TResult>();
            tracker.Completed += () =>
            {
                // Recording first means later TryGetIcon calls find this file; a loader exception
                // then faults the returned task instead of being lost.
                DownloadHistory.Put(download.Id, download);

                _downloadManager.RemoveDownload(download);
                try
                {
                    var result = loader(download);
                    tcs.TrySetResult(result);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            };
            tracker.Failed += () =>
            {
                _downloadManager.RemoveDownload(download);
                // Failure does not fault the task: callers receive default(TResult), which is null
                // for Texture2D and Node.
                tcs.TrySetResult(default(TResult));
            };
            tracker.StartTracking();
            // ConfigureAwait(false) lets the continuation resume off the caller's synchronization
            // context.
            return await tcs.Task.ConfigureAwait(false);
        }

        public bool IsIconReady(IDownloadTask download)
        {
            // Readiness is tested by actually loading the texture, so an unreadable file is also
            // removed from history and disk as a side effect.
            var texture = TryGetExistingResource(download, LoadTexture);
            return texture != null;
        }

        private TResult TryGetExistingResource<TResult>(IDownloadTask download, Func<IDownloadTask, TResult> loader)
        {
            if (DownloadHistory.ContainsRecord(download.Id))
            {
                var existingTask = DownloadHistory.Get(download.Id);
                // A record is reused only if the stored task equals the requested one; otherwise
                // the stored task's file is deleted and the record removed.
                if (existingTask.Equals(download))
                {
                    try
                    {
                        // Load exceptions are swallowed so a broken file falls through to the
                        // cleanup below and the method returns default.
                        return loader(download);
                    }
                    catch (Exception)
                    {
                    }
                }

                DownloadHistory.RemoveRecord(download.Id);
                RemoveDownload(existingTask);
            }
            return default(TResult);
        }

        private Texture2D LoadTexture(IDownloadTask download)
        {
            // For $CACHE/Avatars/42_100x100.png the texture name is 42_100x100.png and the
            // directory $CACHE/Avatars selects the content manager.
            var textureName = GetResourceName(download.Destination);
            var contentManager = GetContentManager(Path.GetDirectoryName(download.Destination));
            return contentManager.Load<Texture2D>(textureName);
        }

        private Node LoadTextureRenderer(IDownloadTask download)
        {
            var textureName = GetResourceName(download.Destination);
            var contentManager = GetContentManager(Path.GetDirectoryName(download.Destination));
            return new TextureNode(_game, contentManager) { TextureRenderer = { StretchMode = StretchMode.None }, TextureName = textureName };
        }

        private Node LoadSprite(IDownloadTask download)
        {
            var textureName = GetResourceName(download.Destination);
            var contentManager = GetContentManager(Path.GetDirectoryName(download.Destination));
            return new SpriteNode(_game, contentManager) { SpriteName = textureName };
        }

        private IContentManager GetContentManager(string contentDir)
        {
            lock (_contentCache)
            {
                if (!_contentCache.ContainsKey(contentDir))
                {
                    // Variables in the path are substituted only when the storage is first created
                    // for a directory.
                    _contentCache[contentDir] = new ContentManager(_game, new FileStorage(_localFileSystem.SubstituteVars(contentDir)));
                }
                var contentManager = _contentCache[contentDir];
                return contentManager;
            }
        }

        private void RemoveDownload(IDownloadTask existingTask)
        {
            IFile file = _localFileSystem.GetFile(existingTask.Destination);
            if (file.Exists)
            {
                file.Delete();
            }
        }

        private string GetResourceName(string destination)
        {
            return Path.GetFileName(destination);
        }

        public virtual void Dispose()
        {
            // Managers are disposed and then the cache is emptied, so a later load creates fresh
            // ones.
            foreach (var contentManager in _contentCache.Values)
            {
                contentManager.Dispose();
            }
            _contentCache.Clear();
        }

        /// <summary>
        /// Supplied by subclasses; every lookup, record and removal in this class goes through it.
        /// </summary>
        protected abstract IDownloadHistory DownloadHistory { get; }

        public Task<Texture2D> FindIconByUrl(string avatarUrl)
        {
            var lookup = GetReadyDownloadTasksByUrl();
            // Matches by URL over all records rather than by id, so a task with a different id but
            // the same URL is found.
            var myTask = lookup.ContainsKey(avatarUrl) ? lookup[avatarUrl] : null;

            if (myTask != null && IsIconReady(myTask))
            {
                // The icon is already ready, so this loads from disk without starting a download.
                var t = GetIcon(myTask);
                return t;
            }
            return null;
        }

        public Dictionary<string, DownloadTask> GetReadyDownloadTasksByUrl()
        {
            var lookup = new Dictionary<string, DownloadTask>();
            var readyRecords = DownloadHistory.ListRecords();
            foreach (DownloadTask record in readyRecords)
            {
                // Each record is cast to DownloadTask; if several share a URL, the last one listed
                // wins.
                lookup[record.Uri] = record;
            }
            return lookup;
        }

        public IBatchDownloader StartBatchDownloader(IDownloadQueue queue, IDownloadWatcher watcher, int simultaneousDownloads)
        {
            // Combines a history-recording watcher with the caller's watcher, so completed batch
            // items land in this provider's history too.
            var downloadWatcher = new HistoryKeeperDownloadWatcher(DownloadHistory);
            var compositeDownloadWatcher = new CompositeDownloadWatcher(new IDownloadWatcher[] { downloadWatcher, watcher });
            return new BatchDownloader(_downloadManager, queue, compositeDownloadWatcher, simultaneousDownloads);
        }

        /// <summary>
        /// Does nothing without a record; otherwise removes it and deletes both the stored task's
        /// file and this task's file, whose paths may differ.
        /// </summary>
        public void RemoveSimilarDownloads(DownloadTask downloadTask)
        {
            if (!DownloadHistory.ContainsRecord(downloadTask.Id))
            {
                return;
            }
            var foundDownloadTask = DownloadHistory.Get(downloadTask.Id);
            DownloadHistory.RemoveRecord(downloadTask.Id);
            RemoveFile(foundDownloadTask);
            RemoveFile(downloadTask);
        }

        private void RemoveFile(IDownloadTask downloadTask)
        {
            IFile file = _localFileSystem.GetFile(downloadTask.Destination);
            if (file.Exists)
            {
                file.Delete();
            }
        }
    }
}
