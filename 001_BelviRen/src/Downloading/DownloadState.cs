/*
 * States a download can be in; Unknown is the zero default.
 */
namespace BelviRen.Downloading
{
    public enum DownloadState
    {
        Unknown,
        Failed,
        NotFound,
        Downloading,
        Suspended,
        Completed
    }
}
