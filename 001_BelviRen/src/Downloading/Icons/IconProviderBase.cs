/*
 * Loads downloaded images as textures or texture nodes, checking a download history supplied by a
 * subclass first and downloading only on a miss. Every lookup goes through TryGetExistingResource,
 * which loads from the recorded file when the stored record equals the requested task; otherwise
 * it drops the record and deletes that file. StartDownloading hands the task to the download
 * manager and tracks it, then records it in the history on completion and loads it. Content
 * managers are cached per destination directory and disposed together with the provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Pulse;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Renderers;
using Pulse.Scene;
using Pulse.Storage;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace BelviRen.Downloading.Icons
{
	public abstract class IconProviderBase : IDisposable
	{
		private readonly Game _game;
		/// <summary>
		/// Holds one content manager per directory path as written in the download destination;
		/// GetContentManager locks it while creating or reading entries.
		/// </summary>
		private readonly Dictionary<string, IContentManager> _contentCache = new Dictionary<string, IContentManager>();
		private readonly IDownloadManager _downloadManager;
		private readonly ILocalFileSystem _localFileSystem;
		private readonly ISilentCrashTracker _silentCrashTracker;

		protected IconProviderBase(Game game, IDownloadManager downloadManager, ILocalFileSystem localFileSystem, ISilentCrashTracker silentCrashTracker)
		{
			_game = game;
			_downloadManager = downloadManager;
			_localFileSystem = localFileSystem;
			_silentCrashTracker = silentCrashTracker;
		}

		public Texture2D TryGetIcon(IDownloadTask download)
		{
			return TryGetExistingResource(download, LoadTexture);
		}

		public Node TryGetIconNode(IDownloadTask download)
		{
			return TryGetExistingResource(download, LoadTextureRenderer);
		}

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
			TResult result = TryGetExistingResource(download, loader);
			if (result != null)
			{
				return result;
			}

			_downloadManager.StartDownload(download);
			var downloadTracker = new DownloadTracker(_downloadManager, download);
			var res = new TaskCompletionSource<TResult>();

			// The task is recorded in history before loading, so a load that throws ends the
			// returned task with that exception but keeps the record; the next lookup then fails
			// to load, removes the record and deletes the file.
			downloadTracker.Completed += () =>
			{
				DownloadHistory.Put(download.Id, download);
				_downloadManager.RemoveDownload(download);
				try
				{
					var loadImage = loader(download);
					res.TrySetResult(loadImage);
				}
				catch (Exception exception)
				{
					res.TrySetException(exception);
				}
			};

			// A failed download ends the task with default, which is null for Texture2D and Node,
			// rather than with an exception.
			downloadTracker.Failed += () =>
			{
				_downloadManager.RemoveDownload(download);
				res.TrySetResult(default(TResult));
			};

			downloadTracker.StartTracking();
			// ConfigureAwait(false) lets the continuation run without returning to the captured
			// synchronization context.
			return await res.Task.ConfigureAwait(false);
		}

		public bool IsIconReady(IDownloadTask download)
		{
			// Readiness is checked by actually loading the texture, so a record whose file fails
			// to load is removed and its file deleted as a side effect.
			var texture = TryGetExistingResource(download, LoadTexture);
			return texture != null;
		}

		TResult TryGetExistingResource<TResult>(IDownloadTask download, Func<IDownloadTask, TResult> loader)
		{
			if (DownloadHistory.ContainsRecord(download.Id))
			{
				IDownloadTask existingDownload = DownloadHistory.Get(download.Id);

				// A record with the same id that is not Equal to the requested task counts as
				// stale.
				if (existingDownload.Equals(download))
				{
					try
					{
						return loader(download);
					}
					catch (Exception)
					{
						// Looks like file is corrupted.
					}
				}
				// Reached when the record is stale or loading threw; both the record and its file
				// go, so the next GetIcon downloads again.
				DownloadHistory.RemoveRecord(download.Id);
				RemoveDownload(existingDownload);
			}
			return default(TResult);
		}

		private Texture2D LoadTexture(IDownloadTask download)
		{
			string resourceName = GetResourceName(download.Destination);
			// The destination's directory becomes the content root and its file name the resource
			// name, e.g. "dir/x.png" gives root "dir" and resource "x.png".
			IContentManager contentManager = GetContentManager(Path.GetDirectoryName(download.Destination));
			return contentManager.Load<Texture2D>(resourceName, null);
		}

		private Node LoadTextureRenderer(IDownloadTask download)
		{
			string resourceName = GetResourceName(download.Destination);
			IContentManager contentManager = GetContentManager(Path.GetDirectoryName(download.Destination));
			// The node loads its texture by name through the shared content manager and stretches
			// it to fill its bounds.
			return new TextureNode(_game, contentManager)
			{
				TextureRenderer = { StretchMode = StretchMode.Fill },
				TextureName = resourceName
			};
		}

		private Node LoadSprite(IDownloadTask download)
		{
			string resourceName = GetResourceName(download.Destination);
			IContentManager contentManager = GetContentManager(Path.GetDirectoryName(download.Destination));
			return new SpriteNode(_game, contentManager) { SpriteName = resourceName };
		}

		private IContentManager GetContentManager(string contentDir)
		{
			lock (_contentCache)
			{
				if (!_contentCache.ContainsKey(contentDir))
				{
					// The cache key is the path as given, while FileStorage receives it with
					// variables such as "$CACHE" substituted.
					_contentCache[contentDir] = new ContentManager(_game, new FileStorage(_localFileSystem.SubstituteVars(contentDir)));
				}

				IContentManager contentManager = _contentCache[contentDir];
				return contentManager;
			}
		}

		private void RemoveDownload(IDownloadTask existingTask)
		{
			IFile destFile = _localFileSystem.GetFile(existingTask.Destination);
			if (destFile.Exists)
			{
				destFile.Delete();
			}
		}

		private string GetResourceName(string destination)
		{
			return Path.GetFileName(destination);
		}

		protected abstract IDownloadHistory DownloadHistory { get; }

		public virtual void Dispose()
		{
			foreach (var contentManager in _contentCache.Values)
			{
				contentManager.Dispose();
			}

			_contentCache.Clear();
		}

		/// <summary>
		/// Returns null, not a completed task, when the URL has no record or its icon fails to
		/// load, so callers must check for null.
		/// </summary>
		public Task<Texture2D> FindIconByUrl(string avatarUrl)
		{
			var readyDownloadTasksByUrl = GetReadyDownloadTasksByUrl();

			var downloadTask = readyDownloadTasksByUrl.ContainsKey(avatarUrl) ? readyDownloadTasksByUrl[avatarUrl] : null;
			if (downloadTask != null && IsIconReady(downloadTask))
			{
				return GetIcon(downloadTask);
			}
			return null;
		}

		public Dictionary<string, DownloadTask> GetReadyDownloadTasksByUrl()
		{
			var result = new Dictionary<string, DownloadTask>();
			// Every record must be a DownloadTask, because foreach casts each one; when two
			// records share a Uri, the later one in list order wins.
			foreach (DownloadTask downloadTask in DownloadHistory.ListRecords())
			{
				result[downloadTask.Uri] = downloadTask;
			}
			return result;
		}

		public IBatchDownloader StartBatchDownloader(IDownloadQueue queue, IDownloadWatcher watcher, int simultaneousDownloads)
		{
			// The history watcher comes before the caller's watcher in the composite, so batch
			// downloads are also recorded in this provider's history.
			var historyDownloadWatcher = new HistoryKeeperDownloadWatcher(DownloadHistory);
			var compositeDownloadWatcher = new CompositeDownloadWatcher(new IDownloadWatcher[] { historyDownloadWatcher, watcher });
			return new BatchDownloader(_downloadManager, queue, compositeDownloadWatcher, simultaneousDownloads);
		}

		public void RemoveSimilarDownloads(DownloadTask downloadTask)
		{
			// Deletion happens only when a record with the same id exists; in that case both the
			// recorded file and the new task's destination are deleted.
			if (DownloadHistory.ContainsRecord(downloadTask.Id))
			{
				var existingTask = DownloadHistory.Get(downloadTask.Id);
				DownloadHistory.RemoveRecord(downloadTask.Id);
				RemoveFile(existingTask);
				RemoveFile(downloadTask);
			}
		}

		private void RemoveFile(IDownloadTask downloadTask)
		{
			IFile destFile = _localFileSystem.GetFile(downloadTask.Destination);
			if (destFile.Exists)
			{
				destFile.Delete();
			}
		}
	}
}
