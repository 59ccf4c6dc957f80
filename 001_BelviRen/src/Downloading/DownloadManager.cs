/*
 * Runs downloads through a FileDownloader and copies their state into an IDownloadsList, so the
 * state remains after the running task ends. StartDownload marks the task Downloading, registers a
 * CancellationTokenSource in _runnigDownloads and awaits the downloader. The downloader's state
 * events then remove finished tasks from that map, store terminal and suspended states and are
 * raised again to subscribers. StopDownload cancels through the stored token source, and
 * GetDownloadState combines the live map with the stored record.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Social.Utils;

namespace BelviRen.Downloading
{
	public class DownloadManager : IDisposable, IDownloadManager
	{
		private readonly FileDownloader _downloader;
		private readonly IDownloadsList _downloadsList;
		private readonly ISilentCrashTracker _silentCrashTracker;
		/// <summary>
		/// Holds the tasks now downloading. Keys use DownloadTask value equality, so a new instance
		/// with the same Id, Uri and Destination finds the same entry.
		/// </summary>
		private readonly ConcurrentDictionary<IDownloadTask, CancellationTokenSource> _runnigDownloads;
		private bool _disposed;

		public DownloadManager(FileDownloader downloader, IDownloadsList downloadsList, ISilentCrashTracker silentCrashTracker)
		{
			_downloader = downloader;
			_downloadsList = downloadsList;
			_silentCrashTracker = silentCrashTracker;
			_downloader.DownloadStateChanged += OnDownloadStateChanged;
			_runnigDownloads = new ConcurrentDictionary<IDownloadTask, CancellationTokenSource>();
		}

		public event Action<DownloadStateChangedArgs> DownloadStateChanged = delegate
		{
		};

		protected void OnDownloadStateChanged(DownloadStateChangedArgs args)
		{
			// Completed, Failed and NotFound end a download, so its token source is dropped and
			// the final state saved. Downloading progress events are only forwarded, not stored.
			if (args.State == DownloadState.Completed || args.State == DownloadState.Failed || args.State == DownloadState.NotFound)
			{
				CancellationTokenSource cancellationTokenSource;
				_runnigDownloads.TryRemove(args.Task, out cancellationTokenSource);
				_downloadsList.Put(args.Task.Id, args.Task, args.State);
			}
			else if (args.State == DownloadState.Suspended)
			{
				_downloadsList.Put(args.Task.Id, args.Task, DownloadState.Suspended);
			}
			DownloadStateChanged(args);
		}

		/// <summary>
		/// This is async void, so callers cannot await it. An exception thrown by the download is
		/// caught here and recorded as Failed.
		/// </summary>
		public async void StartDownload(IDownloadTask downloadTask)
		{
			var cts = new CancellationTokenSource();
			{
				_downloadsList.Put(downloadTask.Id, downloadTask, DownloadState.Downloading);
				// A task already in the map is not started a second time, though its record has
				// just been set to Downloading.
				if (!_runnigDownloads.TryAdd(downloadTask, cts))
				{
					return;
				}
				try
				{
					await _downloader.Download(downloadTask, cts.Token);
				}
				catch (Exception)
				{
					_runnigDownloads.TryRemove(downloadTask, out cts);
					_downloadsList.Put(downloadTask.Id, downloadTask, DownloadState.Failed);
				}
			}
		}

		public void StopDownload(IDownloadTask downloadTask)
		{
			CancellationTokenSource cancellationTokenSource;
			// Only removal and cancellation happen here; the stored record keeps whatever state
			// was last written.
			if (_runnigDownloads.TryRemove(downloadTask, out cancellationTokenSource))
			{
				cancellationTokenSource.Cancel();
			}
		}

		public DownloadState GetDownloadState(IDownloadTask download)
		{
			if (_runnigDownloads.ContainsKey(download))
			{
				return DownloadState.Downloading;
			}
			IDownloadTask other;
			DownloadState downloadState;
			// A record with the same id but a different URI or destination reads as Unknown.
			if (_downloadsList.Get(download.Id, out other, out downloadState) && other.Equals(download))
			{
				// A record still marked Downloading that has no live entry in the map reads as
				// Suspended.
				if (downloadState == DownloadState.Downloading && !_runnigDownloads.ContainsKey(download))
				{
					return DownloadState.Suspended;
				}
				return downloadState;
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

		public void ResumeAll()
		{
			var allRecords = _downloadsList.GetAll();
			foreach (var cur in allRecords)
			{
				IDownloadTask task;
				DownloadState downloadState;
				_downloadsList.Get(cur, out task, out downloadState);
				StartDownload(task);
			}
		}

		public void PauseAll()
		{
			var allRecords = _downloadsList.GetAll();
			foreach (var cur in allRecords)
			{
				IDownloadTask task;
				DownloadState downloadState;
				_downloadsList.Get(cur, out task, out downloadState);
				StopDownload(task);
			}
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
		/// The finalizer passes false and only marks the instance disposed; the downloader is
		/// released only through Dispose().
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

		/// <summary>
		/// Lock-based wrapper over Dictionary with the few concurrent operations used above. Each
		/// call locks the inner dictionary, so the check and insert in TryAdd happen as one step.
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
	}
}
