/*
 * Follows one download on an IDownloadManager and turns its state events into Progressed, Paused,
 * Completed and Failed callbacks. StartTracking must be called to subscribe. Completed or Failed
 * ends the subscription, while a pause keeps it.
 */
using System;

namespace BelviRen.Downloading
{
	public class DownloadTracker : IDownloadProgress
	{
		private readonly IDownloadManager _downloadManager;
		private readonly IDownloadTask _download;

		public event Action Completed;

		public event Action Failed;

		public event Action Paused;

		public event Action<int, int> Progressed;

		public DownloadTracker(IDownloadManager downloadManager, IDownloadTask download)
		{
			_downloadManager = downloadManager;
			_download = download;
		}

		public DownloadState GetDownloadState()
		{
			return _downloadManager.GetDownloadState(_download);
		}

		public void StartTracking()
		{
			_downloadManager.DownloadStateChanged += OnDownloadStateChanged;
			// Subscribing before this check replays a download that has already ended: a Completed
			// one reports progress 1 of 1 and then completes, and a failed one reports Failed.
			if (_downloadManager.GetDownloadState(_download) == DownloadState.Completed)
			{
				OnProgressed(1, 1);
				OnCompleted();
			}
			DownloadState state = _downloadManager.GetDownloadState(_download);
			if (state == DownloadState.Failed || state == DownloadState.NotFound)
			{
				OnFailed();
			}
		}

		private void OnDownloadStateChanged(DownloadStateChangedArgs obj)
		{
			// Events for other tasks are ignored. Matching uses DownloadTask value equality, not
			// reference identity.
			if (obj.Task.Equals(_download))
			{
				if (obj.State == DownloadState.Downloading)
				{
					// Progressed gets the loaded bytes first, then the total size.
					OnProgressed(obj.LoadedBytes, obj.Size);
					return;
				}
				if (obj.State == DownloadState.Suspended)
				{
					OnPaused();
					return;
				}
				if (obj.State == DownloadState.Completed)
				{
					OnCompleted();
					return;
				}
				if (obj.State == DownloadState.Failed || obj.State == DownloadState.NotFound)
				{
					OnFailed();
				}
			}
		}

		private void OnFailed()
		{
			StopTracking();
			if (Failed != null)
			{
				Failed();
			}
		}

		private void OnProgressed(int loadedBytes, int size)
		{
			if (Progressed != null)
			{
				Progressed(loadedBytes, size);
			}
		}

		private void OnCompleted()
		{
			StopTracking();
			if (Completed != null)
			{
				Completed();
			}
		}

		private void OnPaused()
		{
			var paused = Paused;
			if (paused != null)
			{
				paused();
			}
		}

		/// <summary>
		/// Removing a handler that is not subscribed has no effect, so repeated calls do nothing
		/// more.
		/// </summary>
		public void StopTracking()
		{
			_downloadManager.DownloadStateChanged -= OnDownloadStateChanged;
		}
	}
}
