/*
 * Fans out each download notification to every watcher in the enumeration, in enumeration order.
 */
using System.Collections.Generic;

namespace BelviRen.Downloading
{
    public class CompositeDownloadWatcher : IDownloadWatcher
    {
        private readonly IEnumerable<IDownloadWatcher> _watchers;

        public CompositeDownloadWatcher(IEnumerable<IDownloadWatcher> watchers)
        {
            // The sequence is kept as given and re-enumerated on every notification. An empty
            // sequence makes both calls do nothing.
            _watchers = watchers;
        }

        public void OnDownloadComplete(IDownloadTask downloadTask)
        {
            // An exception from one watcher ends the loop, so later watchers are not notified.
            foreach (var watcher in _watchers)
            {
                watcher.OnDownloadComplete(downloadTask);
            }
        }

        public void OnDownloadFailed(IDownloadTask downloadTask)
        {
            foreach (var watcher in _watchers)
            {
                watcher.OnDownloadFailed(downloadTask);
            }
        }
    }
}
