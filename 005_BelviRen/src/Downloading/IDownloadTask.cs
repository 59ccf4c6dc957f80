/*
 * A download with an id, a source Uri and a Destination. It is IEquatable, so tasks can be
 * compared with each other.
 */
using System;

namespace BelviRen.Downloading
{
    public interface IDownloadTask : IEquatable<IDownloadTask>
    {
        DownloadId Id { get; }

        string Uri { get; }

        string Destination { get; }
    }
}
