/*
 * Describes one download by id, source URI and destination; it is IEquatable so tasks can be
 * compared.
 */
using System;
using Pulse.Assets;
using Pulse.Graphics;

namespace BelviRen.Downloading
{
	public interface IDownloadTask : IEquatable<IDownloadTask>
    {
		DownloadId Id { get; }

		string Uri { get; }

		string Destination { get; }
    }
}
