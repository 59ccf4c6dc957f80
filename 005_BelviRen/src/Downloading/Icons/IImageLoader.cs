/*
 * Loads icon textures for download tasks. TryGetIcon is synchronous, GetIcon and FindIconByUrl are
 * awaitable, and IsIconReady checks whether an icon is ready. It also starts an IBatchDownloader
 * over a queue and a watcher with a count of simultaneous downloads, and returns ready tasks
 * indexed by url.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Pulse.Graphics;
using BelviRen.Network.Utils;

namespace BelviRen.Downloading.Icons
{
    public interface IImageLoader
    {
        Task<Texture2D> FindIconByUrl(string avatarUrl);

        Texture2D TryGetIcon(IDownloadTask download);

        Task<Texture2D> GetIcon(IDownloadTask download);

        bool IsIconReady(IDownloadTask download);

        IBatchDownloader StartBatchDownloader(IDownloadQueue queue, IDownloadWatcher watcher,
            int simultaneousDownloads);

        Dictionary<string, DownloadTask> GetReadyDownloadTasksByUrl();
        
        void RemoveSimilarDownloads(DownloadTask downloadTask);
    }
}
