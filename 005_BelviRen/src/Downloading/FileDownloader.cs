/*
 * Downloads a remote file into local storage in resumable pieces and reports progress through the
 * DownloadStateChanged event. Download first asks the server for the file size with a HEAD
 * request. It then opens or creates the destination file and positions the stream at a
 * buffer-aligned offset. DownloadIfNeed compares the file length with that size and either
 * completes, fails, or posts DownloadNextChunkSafe to the TaskWorker. Each ranged GET ends by
 * calling DownloadIfNeed again, so pieces repeat until the lengths match. The file stream is
 * passed along this chain and disposed by whichever step ends it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace BelviRen.Downloading
{
	public class FileDownloader : IDisposable
	{
		private readonly ILocalFileSystem _downloadsStorage;
		private readonly IHttpClientFactory _httpFactory;
		private readonly TaskWorker _taskWorker;
		private readonly IDownloadingParams _downloadingParams;
		/// <summary>
		/// Its token is given to the task worker in the constructor, and Dispose cancels it.
		/// </summary>
		private readonly CancellationTokenSource _cancellationSource = new CancellationTokenSource();
		private bool _disposed;

		/// <summary>
		/// Starts with an empty handler, so Invoke is never called on a null delegate.
		/// </summary>
		public event Action<DownloadStateChangedArgs> DownloadStateChanged = a => { };

		public FileDownloader(ILocalFileSystem downloadsStorage, IHttpClientFactory httpFactory, IDownloadingParams downloadingParams)
		{
			_downloadsStorage = downloadsStorage;
			_httpFactory = httpFactory;
			_taskWorker = new TaskWorker();
			_downloadingParams = downloadingParams;
			_taskWorker.Run(_cancellationSource.Token);
		}


		/// <summary>
		/// Returns once the first piece is queued, not when the file is complete; the outcome
		/// arrives only through DownloadStateChanged.
		/// </summary>
		public async Task Download(IDownloadTask task, CancellationToken token)
		{
			await DownloadSafe(task, token).ConfigureAwait(false);
		}

		private async Task DownloadSafe(IDownloadTask task, CancellationToken token)
		{
			int contentLength = await GetContentLengthSafe(task, token).ConfigureAwait(false);

			// -1 comes from a cancelled size check, which has already raised Suspended, so
			// Failed is raised only for a zero length.
			if (contentLength <= 0)
			{
				if (contentLength == 0)
					DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Failed));

				return;
			}
			var file = _downloadsStorage.GetFile(task.Destination);
			// The file is opened with OpenOrCreate, which needs its folder to exist.
			var folder = _downloadsStorage.GetDirectory(Path.GetDirectoryName(task.Destination));
			if (!folder.Exists)
				folder.Create();
			Stream targetStream = null;
			try
			{
				targetStream = file.Open(OpenFileMode.OpenOrCreate, FileAccessMode.Write);
				var additionPosition = targetStream.Length;
				// Rounds the existing length down to a whole number of buffers, so the last
				// partial buffer is fetched again. For example, 10000 bytes with a 4096-byte
				// buffer gives 10000 - 1808 = 8192.
				var lastReadPos = additionPosition - (additionPosition % _downloadingParams.BufferSize);
				targetStream.Seek(lastReadPos, SeekOrigin.Begin);
				var innerBuffer = new byte[_downloadingParams.BufferSize];

				DownloadIfNeed(task, targetStream, contentLength, innerBuffer, token);
			}
			catch (Exception)
			{
				// On success the stream stays open, because it is handed to the chunk chain, which
				// disposes it later.
				targetStream?.Dispose();

				DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Failed));

				throw;
			}
		}

		private async Task<int> GetContentLengthSafe(IDownloadTask task, CancellationToken token)
		{
			try
			{
				return await GetContentLength(task, token).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Suspended));
				
				return -1;
			}
		}

		/// <summary>
		/// Declared async void so it can be posted as a plain action, and every exception is caught
		/// here because no caller could observe it.
		/// </summary>
		private async void DownloadNextChunkSafe(IDownloadTask task, Stream targetStream, int contentLength, byte[] innerBuffer, CancellationToken token)
		{
			try
			{
				await DownloadNextChunk(task, targetStream, contentLength, innerBuffer, token);
			}
			catch (Exception e)
			{
				// Read before disposing, because the length is reported in the event.
				var currentLength = (int)targetStream.Length;

				targetStream.Dispose();

				if (e is OperationCanceledException)
				{
					DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Suspended, contentLength, currentLength));
				}
				else
				{
					DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Failed, contentLength, currentLength));
				}
			}
		}

		private async Task DownloadNextChunk(IDownloadTask task, Stream targetStream, int contentLength, byte[] innerBuffer, CancellationToken token)
		{
			// The request asks for the file from the target stream's position on (a Range header), so a
			// resumed download appends the rest.
			using (var request = new HttpRequestMessage(HttpMethod.Get, task.Uri) { Headers = { Range = new RangeHeaderValue(targetStream.Position, null) } })
			using (HttpClient currentClient = _httpFactory.CreateHttpClient())
			using (var responseMessage = await currentClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
			{
				// A server that ignores the range sends the whole file, so it is written from the start.
				if (responseMessage.StatusCode != System.Net.HttpStatusCode.PartialContent)
					targetStream.Seek(0, SeekOrigin.Begin);
				using (var httpStream = await responseMessage.Content.ReadAsStreamAsync())
				{
					var targetLength = targetStream.Length;

					int read;
					while ((read = await httpStream.ReadAsync(innerBuffer, 0, innerBuffer.Length)) != 0)
					{
						// Reported before the write, so the count includes bytes not yet stored.
						var chunkLength = read + targetLength;
						DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Downloading, contentLength, (int)chunkLength));
						// Cancellation here disposes the stream and ends the chain without raising
						// another event.
						if (token.IsCancellationRequested)
						{
							targetStream.Dispose();
							return;
						}
						await targetStream.WriteAsync(innerBuffer, 0, read);
						targetLength = targetStream.Length;
					}
				}
			}
			// Reports the download complete, or asks for the rest when the reply ended early.
			DownloadIfNeed(task, targetStream, contentLength, innerBuffer, token);
		}

		private void DownloadIfNeed(IDownloadTask task, Stream targetStream, int contentLength, byte[] innerBuffer, CancellationToken token)
		{
			// Treats the stream length, not its position, as the amount already downloaded.
			var currentLength = (int)targetStream.Length;

			if (currentLength < contentLength)
			{
				_taskWorker.Post(() => DownloadNextChunkSafe(task, targetStream, contentLength, innerBuffer, token));
			}
			else if (currentLength == contentLength)
			{
				targetStream.Dispose();
				DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Completed, contentLength, currentLength));
			}
			else
			{
				targetStream.Dispose();
				DownloadStateChanged.Invoke(new DownloadStateChangedArgs(task, DownloadState.Failed, contentLength, currentLength));
			}
		}

		private async Task<int> GetContentLength(IDownloadTask task, CancellationToken token)
		{
			using (var requestMessage = new HttpRequestMessage(HttpMethod.Head, task.Uri))
			using (HttpClient currentClient = _httpFactory.CreateHttpClient())
			using (var response = await currentClient.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, token))
			{
				// The cast throws InvalidOperationException when the reply has no Content-Length,
				// and that exception passes through GetContentLengthSafe to the caller.
				return (int)response.Content.Headers.ContentLength;
			}
		}

				 
		~FileDownloader()
		{
			// Only marks the object disposed; the worker's token is cancelled only by an explicit
			// Dispose.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			if (disposing)
			{
				// Cancels the token the task worker was started with, while each download watches
				// the token passed to Download.
				_cancellationSource.Cancel();
			}

			_disposed = true;
		}
	}
}
