/*
 * Stores a task and its DownloadState per DownloadId. Get returns a bool and hands back both
 * values through out parameters.
 */
using System.Collections.Generic;

namespace BelviRen.Downloading
{
	public interface IDownloadsList
	{
		void Put(DownloadId downloadId, IDownloadTask downloadTask, DownloadState state);

		bool Get(DownloadId downloadId, out IDownloadTask downloadTask, out DownloadState state);

		void RemoveRecord(DownloadId downloadId);

	    IEnumerable<DownloadId> GetAll();
    }
}
