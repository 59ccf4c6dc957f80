/*
 * Tracks file downloads by pairing a FileDownloader, which performs transfers and reports state
 * changes, with an IDownloadsList that stores each task and its last known state by id. Starting a
 * download records it as Downloading, registers a CancellationTokenSource in a lock-guarded map of
 * running tasks, and awaits the downloader. Stopping a download cancels that source and drops it
 * from the map. State events from the downloader update the map and the stored state before being
 * passed on to subscribers. Queries combine the stored state with membership in the running map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Downloading
{
	/// <summary>
	///     Class used to start, stop and track file downloads
	/// </summary>
	public class DownloadManager : IDisposable, IDownloadManager
	{
		private readonly FileDownloader _downloader;
		private readonly IDownloadsList _downloadsList;
		/// <summary>
		/// Maps each active task to the source that cancels it; the class treats a key being
		/// present here as the task running.
		/// </summary>
		private readonly ConcurrentDictionary<IDownloadTask, CancellationTokenSource> _runnigDownloads;

		private bool _disposed;


		public DownloadManager(FileDownloader downloader, IDownloadsList downloadsList)
		{
			_downloader = downloader;
			_downloadsList = downloadsList;
			_downloader.DownloadStateChanged += OnDownloadStateChanged;
			_runnigDownloads = new ConcurrentDictionary<IDownloadTask, CancellationTokenSource>();
		}

	    /// <summary>
	    /// Starts with an empty handler, so raising it in OnDownloadStateChanged needs no null
	    /// check.
	    /// </summary>
	    public event Action<DownloadStateChangedArgs> DownloadStateChanged = a => { };

		protected void OnDownloadStateChanged(DownloadStateChangedArgs args)
		{
			// Terminal states end the running entry; the TryRemove result is ignored because
			// StopDownload may already have removed it.
			if (args.State == DownloadState.Completed || args.State == DownloadState.Failed ||
				args.State == DownloadState.NotFound)
			{
				CancellationTokenSource token;
				_runnigDownloads.TryRemove(args.Task, out token);

				_downloadsList.Put(args.Task.Id, args.Task, args.State);
			}
			else if (args.State == DownloadState.Suspended)
			{
				_downloadsList.Put(args.Task.Id, args.Task, DownloadState.Suspended);
			}

		    DownloadStateChanged(args);
		}



		/// <summary>
		/// Declared async void, so callers cannot await it and exceptions from Download are handled
		/// here. The state is written as Downloading before TryAdd, so a repeated start overwrites
		/// the stored state without launching a second transfer.
		/// </summary>
		public async void StartDownload(IDownloadTask downloadTask)
		{
			var cancellationTokenSource = new CancellationTokenSource();
			_downloadsList.Put(downloadTask.Id, downloadTask, DownloadState.Downloading);

			if (_runnigDownloads.TryAdd(downloadTask, cancellationTokenSource))
			{
				try
				{
					await _downloader.Download(downloadTask, cancellationTokenSource.Token);
				}
				catch (Exception e)
				{
					CancellationTokenSource token;
					_runnigDownloads.TryRemove(downloadTask, out token);

					_downloadsList.Put(downloadTask.Id, downloadTask, DownloadState.Failed);
				}
			}
		}

		/// <summary>
		/// Only cancels; the stored state is not changed here.
		/// </summary>
		public void StopDownload(IDownloadTask downloadTask)
		{
			CancellationTokenSource token;
			if (_runnigDownloads.TryRemove(downloadTask, out token))
			{
				token.Cancel();
			}
		}

		public DownloadState GetDownloadState(IDownloadTask download)
		{

			if (_runnigDownloads.ContainsKey(download))
			{
				return DownloadState.Downloading;
			}

			IDownloadTask task;
			DownloadState state;
			// If the stored record under this id holds a different task, the result is Unknown.
			if (_downloadsList.Get(download.Id, out task, out state) && task.Equals(download))
			{
				// A stored Downloading state with no running entry, for example after
				// StopDownload, is reported as Suspended.
				if (state == DownloadState.Downloading && !_runnigDownloads.ContainsKey(download))
				{
					return DownloadState.Suspended;
				}
				return state;
			}

			return DownloadState.Unknown;
		}


		public void RemoveDownload(IDownloadTask task)
		{
			if (_runnigDownloads.ContainsKey(task))
			{
				StopDownload(task);
			}

			_downloadsList.RemoveRecord(task.Id);
		}

		/// <summary>
		/// Restarts every stored task whatever its stored state, and each restart sets that state
		/// to Downloading.
		/// </summary>
		public void ResumeAll()
		{
			var allStoredTasks = _downloadsList.GetAll();

			foreach (var downloadUrl in allStoredTasks)
			{
				IDownloadTask task;
				DownloadState state;
				_downloadsList.Get(downloadUrl, out task, out state);

				StartDownload(task);
			}
		}

		public void PauseAll()
		{
			var allStoredTasks = _downloadsList.GetAll();

			foreach (var downloadUrl in allStoredTasks)
			{
				IDownloadTask task;
				DownloadState state;
				_downloadsList.Get(downloadUrl, out task, out state);

				StopDownload(task);
			}
		}

		public DownloadInfo GetDownloadInfo(IDownloadTask task)
		{
			return GetDownloadInfo(task.Id);
		}

		public DownloadInfo GetDownloadInfo(DownloadId downloadId)
		{
			IDownloadTask task;
			DownloadState state;
			_downloadsList.Get(downloadId, out task, out state);

			// Unlike GetDownloadState, a stale Downloading state becomes Unknown here; the null
			// check skips the lookup when no task came back.
			if (state == DownloadState.Downloading && task != null && !_runnigDownloads.ContainsKey(task))
			{
				state = DownloadState.Unknown;
			}

			return new DownloadInfo(task, state);
		}

		public List<DownloadInfo> GetDownloadsByType(string downloadType)
		{
			return _downloadsList.GetAll().Where(id => id.Type == downloadType).Select(GetDownloadInfo).ToList();
		}

		~DownloadManager()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// When called from the finalizer, disposing is false, so the downloader is left alone
		/// because it may already have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			if (disposing)
			{
				_downloader.Dispose();
			}

			_disposed = true;
		}

		#region Nested type: ConcurrentDictionary

		/// <summary>
		/// Wraps a plain Dictionary so that every operation runs under one lock and
		/// check-then-modify steps are atomic.
		/// </summary>
		private class ConcurrentDictionary<TKey, TValue>
		{
			private readonly Dictionary<TKey, TValue> _innerDictionary = new Dictionary<TKey, TValue>();

			public bool TryAdd(TKey key, TValue value)
			{
				lock (_innerDictionary)
				{
					if (!_innerDictionary.ContainsKey(key))
					{
						_innerDictionary.Add(key, value);
						return true;
					}
				}

				return false;
			}

			public bool TryGetValue(TKey key, out TValue value)
			{
				lock (_innerDictionary)
				{
					return _innerDictionary.TryGetValue(key, out value);
				}
			}

			/// <summary>
			/// Lookup and removal share one lock, so only one of two concurrent callers gets true
			/// for the same key.
			/// </summary>
			public bool TryRemove(TKey key, out TValue value)
			{
				lock (_innerDictionary)
				{
					if (_innerDictionary.TryGetValue(key, out value))
					{
						_innerDictionary.Remove(key);
						return true;
					}
				}

				return false;
			}

			public bool ContainsKey(TKey key)
			{
				lock (_innerDictionary)
				{
					return _innerDictionary.ContainsKey(key);
				}
			}
		}

		#endregion
	}
}
