/*
 * Carries a download's new state and optional byte counts to DownloadStateChanged subscribers. The
 * two-argument constructor sets Size and LoadedBytes to zero, and only Task is fixed after
 * construction.
 */
namespace BelviRen.Downloading
{
	public class DownloadStateChangedArgs
	{
		public DownloadStateChangedArgs(IDownloadTask task, DownloadState state, int size, int loadedBytes)
		{
			Task = task;
			State = state;
			Size = size;
			LoadedBytes = loadedBytes;
		}

		public DownloadStateChangedArgs(IDownloadTask task, DownloadState state)
			: this(task, state, 0, 0)
		{
		}

		public IDownloadTask Task { get; private set; }
		public DownloadState State { get; set; }
		public int Size { get; set; }
		public int LoadedBytes { get; set; }
	}
}
