/*
 * Serves as both the task queue and the completion listener for one batch of icon downloads.
 * GetNextTask hands out tasks in list order and returns null once all have been given out. Each
 * completion collects every model tied to its task. Batches are passed to the game context, where
 * each model receives its icon and the scroll model is told to refresh it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pulse;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;


namespace BelviRen.Common.MVC {
	public class ScrollIconDownloadWatcher : IDownloadQueue, IDownloadWatcher {
		private readonly Game _game;
		private readonly IImageLoader _imageLoader;
		private readonly IUpdatableScrollModel _scrollModel;
		private readonly List<IconDownload> _completed = new List<IconDownload>();
		private readonly List<IconDownload> _downloads;
		private readonly int _updateBatchSize;
		private int _completedCount;
		/// <summary>
		/// Several models may share one task, so each task maps to every model it serves; the
		/// dictionary's count is the number of distinct tasks.
		/// </summary>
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

			foreach (var download in _downloads) {
				if (_taskModelDict.ContainsKey(download.DownloadTask)) {
					_taskModelDict[download.DownloadTask].Add(download.Model);
				}
				else {
					_taskModelDict[download.DownloadTask] = new List<IconModelBase>{download.Model};
				}
			}
		}

		public void OnDownloadComplete(IDownloadTask downloadTask) {
			Interlocked.Increment(ref _completedCount);

			if (_taskModelDict.ContainsKey(downloadTask)) {
				lock (_completed) {
					_completed.AddRange(_taskModelDict[downloadTask].Select(model => new IconDownload(downloadTask, model)));
					UpdateIfNeeded(Volatile.Read(ref _completedCount));
				}
			}
		}

		private void UpdateIfNeeded(int completedCount) {
			// Flushes once the pending list reaches the batch size or the callback count reaches
			// the distinct-task count. Failures also count, so the last partial batch is still
			// sent.
			if (_completed.Count >= _updateBatchSize || completedCount >= _taskModelDict.Count) {
				var updateBatch = new IconDownload[_completed.Count];

				// A copy is marshalled because the shared list is cleared right after this, before
				// the deferred update runs.
				_completed.CopyTo(updateBatch);

				ContextMarshaller.MarshalAsync(_game, () => { UpdateScrollModel(updateBatch); });

				_completed.Clear();
			}
		}

		private void UpdateScrollModel(IReadOnlyList<IconDownload> completed) {
			foreach (IconDownload download in completed) {
				var icon = _imageLoader.TryGetIcon(download.DownloadTask);

				download.Model.Icon = icon;

				_scrollModel.UpdateModel(download.Model);
			}
		}

		public void OnDownloadFailed(IDownloadTask downloadTask) {
			var completedCount = Interlocked.Increment(ref _completedCount);

			lock (_completed) {
				UpdateIfNeeded(completedCount);
			}
		}

		public IDownloadTask GetNextTask() {
			var currentIndex = Interlocked.Increment(ref _currentIndex);

			return currentIndex < _downloads.Count ? _downloads[currentIndex].DownloadTask : null;
		}
	}
}
