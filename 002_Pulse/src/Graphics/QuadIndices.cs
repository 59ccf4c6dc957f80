/*
 * Builds one shared index list that draws each consecutive group of four vertices as a quad, using
 * the triangles (0,1,2) and (0,2,3). The list is uploaded to a static 16-bit index buffer. The
 * array is kept so that the buffer can be filled again when the device context becomes ready.
 */
namespace Pulse.Graphics
{
    public sealed class QuadIndices : GraphicsObject
    {
        /// <summary>
        /// 65532 is 10922 quads of 6 indices, which use 10922 × 4 = 43688 vertices, so the highest
        /// index (43687) fits in a ushort.
        /// </summary>
        public const int MaxIndices = 65532;
        public const int MaxVertices = 43688;

        readonly ushort[] _indices;
        public readonly IndexBuffer IndexBuffer;

        public QuadIndices(IGraphicsDevice device) : base(device)
        {
            ushort firstVertex = 0;

            _indices = new ushort[MaxIndices];
            // Only whole quads are written; because 65532 is a multiple of 6, every slot is
            // filled.
            for (int i = 0; i + 6 - 1 < MaxIndices; i += 6)
            {
                _indices[i] = firstVertex;
                _indices[i + 1] = (ushort)(firstVertex + 1);
                _indices[i + 2] = (ushort)(firstVertex + 2);
                _indices[i + 3] = firstVertex;
                _indices[i + 4] = (ushort)(firstVertex + 2);
                _indices[i + 5] = (ushort)(firstVertex + 3);
                firstVertex += 4;
            }

            IndexBuffer = device.CreateIndexBuffer(IndexSize.UnsignedShort, _indices.Length, BufferUsage.Static);

            Init();
        }

        void Init()
        {
            IndexBuffer.SetData(_indices, _indices.Length);
        }

        void DeInit()
        {
        }

        protected override void OnContextLost()
        {
            DeInit();
        }

        protected override void OnContextReady()
        {
            IndexBuffer.ContextReady();

            Init();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IndexBuffer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
