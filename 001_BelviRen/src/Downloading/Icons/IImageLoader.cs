/*
 * Loads icon textures: an async lookup by URL, a non-awaiting TryGetIcon, an async GetIcon and a
 * readiness check per task. It can also start a batch downloader over a queue with a watcher and a
 * simultaneous-download limit, list ready tasks by URL, and remove similar downloads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pulse.Assets;
using Pulse.Graphics;

namespace BelviRen.Downloading.Icons
{
    public interface IImageLoader
    {
        Task<Texture2D> FindIconByUrl(string avatarUrl);

        Texture2D TryGetIcon(IDownloadTask download);

        Task<Texture2D> GetIcon(IDownloadTask download);

        bool IsIconReady(IDownloadTask download);

        IBatchDownloader StartBatchDownloader(IDownloadQueue queue, IDownloadWatcher watcher, int simultaneousDownloads);

        Dictionary<string, DownloadTask> GetReadyDownloadTasksByUrl();

        void RemoveSimilarDownloads(DownloadTask downloadTask);
    }
}
