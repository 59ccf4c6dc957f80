namespace BelviRen.Downloading
{
    /// <summary>
    /// ChunkSize counts buffers, so a chunk spans BufferSize × ChunkSize units, for example 4096 ×
    /// 16 = 65536.
    /// </summary>
    public interface IDownloadingParams
    {
        /// <summary>
        /// Size of buffer.
        /// </summary>
        int BufferSize { get; }

        /// <summary>
        /// Size of chunk (in buffers).
        /// </summary>
        int ChunkSize { get; }
    }
}
