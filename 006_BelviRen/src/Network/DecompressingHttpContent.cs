/*
 * Wraps a compressed reply body as HttpContent that yields the decompressed bytes. The base class
 * copies the compressed content's headers in its constructor and, when serialized, runs the
 * derived class's Decompress over the stored stream and copies the result out; GZipHttpContent and
 * DeflateHttpContent supply the two stream types.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BelviRen.Network
{
    /// <summary>
    /// Reply body that is decompressed while it is read. It keeps the headers of the compressed
    /// content but its encoding and length, which no longer hold.
    /// </summary>
    public abstract class DecompressingHttpContent : HttpContent
    {
        private readonly Stream _compressed;

        protected DecompressingHttpContent(Stream compressed, HttpContentHeaders headers)
        {
            _compressed = compressed;
            foreach (var header in headers)
            {
                if (header.Key != "Content-Encoding" && header.Key != "Content-Length")
                    Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        protected abstract Stream Decompress(Stream compressed);

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // Disposing the decompression stream also disposes the compressed stream it wraps, so
            // this content can be serialized only once.
            using (var decompressed = Decompress(_compressed))
            {
                await decompressed.CopyToAsync(stream).ConfigureAwait(false);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            // The decompressed size is not known until the body is read, so the length is reported
            // as unknown.
            length = -1;
            return false;
        }
    }

    public class GZipHttpContent : DecompressingHttpContent
    {
        public GZipHttpContent(Stream compressed, HttpContentHeaders headers)
            : base(compressed, headers)
        {
        }

        protected override Stream Decompress(Stream compressed)
        {
            return new GZipStream(compressed, CompressionMode.Decompress);
        }
    }

    public class DeflateHttpContent : DecompressingHttpContent
    {
        public DeflateHttpContent(Stream compressed, HttpContentHeaders headers)
            : base(compressed, headers)
        {
        }

        protected override Stream Decompress(Stream compressed)
        {
            // DeflateStream reads raw deflate data, with no zlib or gzip header around it.
            return new DeflateStream(compressed, CompressionMode.Decompress);
        }
    }
}
