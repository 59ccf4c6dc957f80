/*
 * Buffer size and chunk size for downloading, both ints.
 */
namespace BelviRen.Downloading
{
    public interface IDownloadingParams
    {
        int BufferSize { get; }
        int ChunkSize { get; }
    }
}
