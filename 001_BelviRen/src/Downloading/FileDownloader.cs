/*
 * Downloads a remote file into local storage in ranged chunks and reports progress only through
 * the DownloadStateChanged event. Download first asks the server for the content length, then
 * opens the destination file and positions it. DownloadIfNeed then hands chunk jobs to
 * _taskWorker, and each job writes one Range response and calls DownloadIfNeed again until the
 * file length reaches or passes the expected length. The open stream is passed along this chain
 * and disposed by whichever step ends the download, and Dispose cancels the token the worker was
 * started with.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Portable.Social.Analytics;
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
        private readonly ISilentCrashTracker _silentCrashTracker;
        /// <summary>
        /// Owned by this downloader: its token starts _taskWorker and is cancelled by
        /// Dispose(true), separately from the per-download token that callers pass in.
        /// </summary>
        private readonly CancellationTokenSource _cancellationSource = new CancellationTokenSource();

        /// <summary>
        /// Starts with an empty handler so every raise site can invoke it without a null check.
        /// </summary>
        public event Action<DownloadStateChangedArgs> DownloadStateChanged = delegate{};

        private bool _disposed;

        public FileDownloader(ILocalFileSystem downloadsStorage, IHttpClientFactory httpFactory, IDownloadingParams downloadingParams, ISilentCrashTracker silentCrashTracker)
        {
            _downloadsStorage = downloadsStorage;
            _httpFactory = httpFactory;
            _taskWorker = new TaskWorker();
            _downloadingParams = downloadingParams;
            _silentCrashTracker = silentCrashTracker;

            _taskWorker.Run(_cancellationSource.Token);
        }

        /// <summary>
        /// Returns once the content length is known and the first chunk has been handed to the
        /// worker, not when the file is finished; completion, suspension and later failures arrive
        /// only through DownloadStateChanged.
        /// </summary>
        public async Task Download(IDownloadTask task, CancellationToken token)
        {
            await DownloadSafe(task, token).ConfigureAwait(false);
        }

        private async Task DownloadSafe(IDownloadTask task, CancellationToken token)
        {
            int length = -1;
            Stream stream = null;

            try
            {
                length = await GetContentLengthSafe(task, token).ConfigureAwait(false);
                // A -1 comes back after NotFound or Suspended has already been raised, so only 0,
                // a missing or zero Content-Length, still needs a Failed event here.
                if (length <= 0)
                {
                    if (length == 0)
                    {
                        DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Failed, 1, 0));
                    }
                    return;
                }

                var fileToSave = _downloadsStorage.GetFile(task.Destination);
                stream = fileToSave.Open(OpenFileMode.OpenOrCreate, FileAccessMode.Write);

                // Resumes a partial file by rounding its length down to whole buffers, e.g.
                // BufferSize 4096 and 10000 existing bytes gives 10000 - 1808 = 8192, so the last
                // partial buffer is fetched again and overwritten.
                long seek = stream.Length - stream.Length % _downloadingParams.BufferSize;
                stream.Seek(seek, SeekOrigin.Begin);

                var innerBuffer = new byte[_downloadingParams.BufferSize];

                DownloadIfNeed(task, stream, length, innerBuffer, token);
            }
            catch (Exception)
            {
                // Failures before the first chunk is posted report Failed and rethrow to the
                // caller; the stream is disposed here because no chunk job has taken it over yet.
                if (stream != null)
                {
                    stream.Dispose();
                }

                DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Failed, 1, 0));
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
                DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Suspended, 1, 0));
                return -1;
            }
        }

        /// <summary>
        /// Being async void, it hands control back to the worker at the first await, and every
        /// exception ends here instead of reaching a caller: the stream is disposed, then Suspended
        /// is reported for cancellation and Failed otherwise, with the bytes written so far.
        /// </summary>
        private async void DownloadNextChunkSafe(IDownloadTask task, Stream targetStream, int contentLength, byte[] innerBuffer, CancellationToken token)
        {
            try
            {
                await DownloadNextChunk(task, targetStream, contentLength, innerBuffer, token);
            }
            catch (Exception ex)
            {
                // Captured before disposal so the event can still report how many bytes were
                // written.
                var size = (int) targetStream.Length;
                targetStream.Dispose();

                if (ex is OperationCanceledException)
                {
                    DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Suspended, contentLength, size));
                }
                else
                {
                    DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Failed, contentLength, size));
                }
            }
        }

        private async Task DownloadNextChunk(IDownloadTask task, Stream targetStream, int contentLength, byte[] innerBuffer, CancellationToken token)
        {
            using (var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(task.Uri)
            })
            {
                long position = targetStream.Position;
                // Asks for bytes from the current position up to position + ChunkSize, e.g.
                // position 8192 and ChunkSize 65536 requests bytes=8192-73728.
                request.Headers.Range = new RangeHeaderValue(position, position + _downloadingParams.ChunkSize);

                // A new client is created for each chunk; ResponseHeadersRead lets the body be
                // read as a stream instead of being buffered whole.
                using (var client = _httpFactory.CreateHttpClient())
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    response.EnsureSuccessStatusCode();

                    // A success status other than 206 means the server ignored the range and sent
                    // the whole file, so writing restarts at offset 0.
                    if (response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        targetStream.Seek(0, SeekOrigin.Begin);
                    }

                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        token.ThrowIfCancellationRequested();

                        int readed;
                        // Copies in BufferSize pieces, raising Downloading with the current file
                        // length after each write and checking the token between pieces.
                        while ((readed = await stream.ReadAsync(innerBuffer, 0, _downloadingParams.BufferSize, token)) > 0)
                        {
                            await targetStream.WriteAsync(innerBuffer, 0, readed, token);
                            var size = (int) targetStream.Length;
                            DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Downloading, contentLength, size));

                            token.ThrowIfCancellationRequested();
                        }
                    }
                }

                // Reached only after this chunk's body is fully written, so the next decision sees
                // the updated file length.
                DownloadIfNeed(task, targetStream, contentLength, innerBuffer, token);
            }
        }

        /// <summary>
        /// Shorter than expected posts another chunk, equal disposes the stream and reports
        /// Completed, and longer disposes it and reports Failed; only the first branch keeps the
        /// chain going.
        /// </summary>
        private void DownloadIfNeed(IDownloadTask task, Stream targetStream, int contentLength, byte[] innerBuffer, CancellationToken token)
        {
            int size = (int) targetStream.Length;
            if (size < contentLength)
            {
                _taskWorker.Post(() => { DownloadNextChunkSafe(task, targetStream, contentLength, innerBuffer, token); });
            }
            else if (size == contentLength)
            {
                targetStream.Dispose();
                DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Completed, contentLength, size));
            }
            else
            {
                targetStream.Dispose();
                DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.Failed, contentLength, size));
            }
        }

        /// <summary>
        /// Sends a full GET but reads only the headers: 404 raises NotFound and returns -1, other
        /// non-success statuses throw, and a missing Content-Length becomes 0.
        /// </summary>
        private async Task<int> GetContentLength(IDownloadTask task, CancellationToken token)
        {
            using (var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(task.Uri)
            })
            {
                using (var client = _httpFactory.CreateHttpClient())
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        DownloadStateChanged(new DownloadStateChangedArgs(task, DownloadState.NotFound, 1, 0));
                        return -1;
                    }

                    response.EnsureSuccessStatusCode();

                    return (int) response.Content.Headers.ContentLength.GetValueOrDefault();
                }
            }
        }

        ~FileDownloader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path cancels the token, and the finalizer path just sets the flag;
        /// repeated calls return early at the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _cancellationSource.Cancel();
            }

            _disposed = true;
        }
    }
}
