/*
 * Supplies fixed sizes: a buffer of 65536 and a chunk of sixteen buffers, 1048576.
 */
namespace BelviRen.Downloading
{
	public class DownloadingParams : IDownloadingParams
	{
		public int BufferSize
		{
			get { return 65536; }
		}

		public int ChunkSize
		{
			get { return BufferSize*16; }
		}
	}
}
