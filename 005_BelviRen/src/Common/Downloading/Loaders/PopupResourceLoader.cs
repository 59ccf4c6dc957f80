/*
 * Drives the popup resource lifecycle shared by in-app messages and personal offers. A subclass
 * maps a popup to a DownloadTask, and this class starts the download, awaits it, and builds a
 * scene node for zip files or a texture node otherwise. Each method calls CreateDownloadTask
 * afresh, so tasks built from the same popup must compare equal for IsLoaded and cache cleanup to
 * match them. A failed node build removes the resource and restarts its download at most once per
 * popup id. CleanupCache drops cached downloads of this type that no current popup still needs.
 */
namespace BelviRen.Common.Downloading.Loaders
{
    using MetroLog;
    using BelviRen.Common.Utils;
    using Pulse.Scene;
    using BelviRen.Downloading;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    public abstract class PopupResourceLoader<TPopupInfo> : IPopupResourceLoader<TPopupInfo>
    {
        private const string ZipExt = ".zip";
        private const string SceneName = "scene.scene";
        /// <summary>
        /// This is compared against the next attempt number, so a value of 2 allows one restart per
        /// id.
        /// </summary>
        private const int MaxAttempt = 2;

        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("PopupResourceLoader");
        private readonly IDownloadManager _downloadManager;
        /// <summary>
        /// Holds restart counts per popup id for the loader's lifetime; the counts are never reset.
        /// </summary>
        private readonly Dictionary<string, int> _loadAttempts = new Dictionary<string, int>();
        private readonly DownloadHelper _downloadHelper;
        private readonly IDownloadResourceLoader _downloadResourceLoader;

        protected PopupResourceLoader(IDownloadManager downloadManager, DownloadHelper downloadHelper, IDownloadResourceLoader downloadResourceLoader)
        {
            _downloadManager = downloadManager;
            _downloadHelper = downloadHelper;
            _downloadResourceLoader = downloadResourceLoader;
        }

        protected abstract DownloadTask CreateDownloadTask(TPopupInfo popupInfo);

        public void StartLoadingResource(TPopupInfo popupInfo)
        {
            var downloadTask = CreateDownloadTask(popupInfo);
            Log.Info("Starting loading popup resource: " + (downloadTask == null ? "null" : downloadTask.ToString()));
            if (downloadTask == null)
            {
                return;
            }

            _downloadHelper.StartDownloadingResource(downloadTask);
        }

        public bool IsLoaded(TPopupInfo popupInfo)
        {
            var downloadTask = CreateDownloadTask(popupInfo);
            if (downloadTask == null)
            {
                return false;
            }
            return _downloadHelper.IsLoaded(downloadTask);
        }

        public async Task<Node> DownloadAndCreatePopupNode(TPopupInfo popupInfo)
        {
            // The awaited task also completes after a failed download; CreatePopupNode then finds
            // the resource not loaded and returns null.
            await DownloadResource(popupInfo);
            return CreatePopupNode(popupInfo);
        }

        private Task DownloadResource(TPopupInfo popupInfo)
        {
            StartLoadingResource(popupInfo);
            var downloadTask = CreateDownloadTask(popupInfo);
            if (downloadTask == null)
            {
                // No task means nothing to wait for, so an already completed task is returned.
                return Task.FromResult(VoidType.Value);
            }
            return _downloadHelper.GetDownloadTask(downloadTask);
        }

        public virtual Node CreatePopupNode(TPopupInfo popupInfo)
        {
            var downloadTask = CreateDownloadTask(popupInfo);
            if (_downloadHelper.IsLoaded(downloadTask))
            {
                try
                {
                    // The extension check ignores case, so "42.ZIP" also loads "scene.scene" from
                    // the archive.
                    return string.Equals(ZipExt, Path.GetExtension(downloadTask.Destination), StringComparison.OrdinalIgnoreCase) ? _downloadResourceLoader.LoadScene(downloadTask, SceneName) : _downloadResourceLoader.LoadTextureRenderer(downloadTask);
                }
                catch
                {
                    // Any load failure removes the resource and may restart its download; the
                    // caller still gets null.
                    RestartLoadingResource(popupInfo);
                }
            }
            return null;
        }

        public void CleanupCache(List<TPopupInfo> messages)
        {
            Log.Info("Cleaning cache " + GetType());
            var downloads = _downloadManager.GetDownloadsByType(DownloadType);
            foreach (var download in downloads)
            {
                // A download is kept only if some current popup builds an equal task; a null list
                // removes every download of this type.
                if (!IsDownloadCurrent(messages, download))
                {
                    Log.Info("Removing download: " + download.Task);
                    _downloadHelper.RemoveDownloadingResource(download.Task);
                }
            }
        }

        private bool IsDownloadCurrent(IEnumerable<TPopupInfo> messages, DownloadInfo download)
        {
            if (messages == null || download.Task == null)
            {
                return false;
            }
            return messages.Select(CreateDownloadTask).Where(task => task != null).Any(task => task.Equals(download.Task));
        }

        protected abstract string GetId(TPopupInfo popupInfo);

        private void RestartLoadingResource(TPopupInfo popupInfo)
        {
            RemoveResourceIfLoaded(popupInfo);
            var id = GetId(popupInfo);
            var attempts = GetDownloadAttempts(id);
            // On the first failure there is no entry, so attempts is 1; it is stored and the
            // download restarts. On the second failure attempts is 2, which is not below
            // MaxAttempt, so the resource stays removed and no restart happens.
            Log.Info("Restarting loading popup resource: Id= " + id + "; Attempts= " + attempts);
            if (attempts < MaxAttempt)
            {
                _loadAttempts[id] = attempts;
                StartLoadingResource(popupInfo);
            }
        }

        private int GetDownloadAttempts(string id)
        {
            if (!_loadAttempts.ContainsKey(id))
            {
                _loadAttempts[id] = 0;
            }
            var attempts = _loadAttempts[id] + 1;
            return attempts;
        }

        private void RemoveResourceIfLoaded(TPopupInfo popupInfo)
        {
            var downloadTask = CreateDownloadTask(popupInfo);
            if (downloadTask == null)
            {
                return;
            }
            // Errors during removal are ignored so the retry is still attempted.
            try
            {
                _downloadHelper.RemoveDownloadingResource(downloadTask);
            }
            catch (System.Exception)
            {
            }
        }

        protected abstract string DownloadType { get; }
    }
}
