/*
 * Unchangeable description of one download (its id, source URI and destination) with value
 * equality over all three, so instances can key dictionaries and match stored records.
 */
using System;
using Newtonsoft.Json;

namespace BelviRen.Downloading
{
	public class DownloadTask : IDownloadTask, IEquatable<IDownloadTask>
	{
		public DownloadId Id { get; private set; }
		public string Uri { get; private set; }
		public string Destination { get; private set; }

		public DownloadTask(DownloadId id, string uri, string destination)
		{
			Id = id;
			Uri = uri;
			Destination = destination;
		}

		public bool Equals(IDownloadTask other)
		{
			return Equals(Id, other.Id) && string.Equals(Uri, other.Uri) && string.Equals(Destination, other.Destination);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// Requires the same runtime type, while Equals(IDownloadTask) compares fields against
			// any implementation.
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((DownloadTask)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Combines the three field hashes with multiplier 397 under unchecked, so overflow
				// wraps instead of throwing; null fields add zero.
				int hashCode = (Id != null ? Id.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Uri != null ? Uri.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Destination != null ? Destination.GetHashCode() : 0);
				return hashCode;
			}
		}

		public override string ToString()
		{
			return string.Format("{0} From: {1} To: {2}", Id, Uri, Destination);
		}
	}
}
