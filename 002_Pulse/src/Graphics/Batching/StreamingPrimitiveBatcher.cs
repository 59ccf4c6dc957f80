/*
 * Streams indexed primitives straight into mapped dynamic vertex and index buffers through
 * StreamingBuffer, instead of CPU arrays. The buffers stay mapped while callers write. Each draw
 * unmaps both, issues one DrawIndexedPrimitives for the pending range, and maps them again.
 * Pending indices are tracked as a start offset plus a count, so several draws can come out of one
 * fill of the buffers. When either buffer lacks room, PrepareBatch draws what is pending, resets
 * the offsets and calls Remap. A change of texture or primitive type only draws.
 */
using System;
using Pulse.Graphics.States;

namespace Pulse.Graphics.Batching
{
    public class StreamingPrimitiveBatcher : Disposable, IPrimitiveBatcher
    {
        private const int MaxIndices = (ushort.MaxValue + 1);

        private readonly IGraphicsDevice _device;
        private readonly StreamingBuffer _streamingVertexBuffer;
        private readonly StreamingBuffer _streamingIndexBuffer;

        private ProjectionState _projectionState;
        private BlendState _blendState;
        private SamplerState _samplerState;
        private RasterizerState _rasterizerState;
        private StencilState _stencilState;
        private Effect _effect;
        private Texture _texture;
        private PrimitiveType _primitiveType;
        /// <summary>
        /// _indexCount is the number of indices allocated since the last draw, and _currentIndex is
        /// where that pending range starts. _currentVertex counts vertices since the last reset and
        /// is handed out as BaseVertex.
        /// </summary>
        private int _indexCount;
        private int _currentVertex;
        private int _currentIndex;

        public readonly RenderSupport RenderSupport;

        public StreamingPrimitiveBatcher(RenderSupport renderSupport, IndexSize indexSize, VertexDescription description)
        {
            RenderSupport = renderSupport;
            _device = renderSupport.GraphicsDevice;
            // Both buffers hold MaxIndices entries.
            var indexBufferStreaming = _device.CreateIndexBuffer(indexSize, MaxIndices, BufferUsage.Dynamic);
            var vertexBufferStreaming = _device.CreateVertexBuffer(description, MaxIndices, BufferUsage.Dynamic);
            _streamingIndexBuffer = new StreamingBuffer(_device, indexBufferStreaming);
            _streamingVertexBuffer = new StreamingBuffer(_device, vertexBufferStreaming);
            // Mapped from the start so AllocBuffer can write at once; unmapped only around draws
            // and in Dispose.
            _streamingVertexBuffer.Map();
            _streamingIndexBuffer.Map();
        }

        public void Begin(BlendState blendState, SamplerState samplerState, RasterizerState rasterizerState,
            StencilState stencilState, ProjectionState projectionState, Effect effect)
        {
            _projectionState = projectionState ?? RenderSupport.DefaultProjectionState;
            _blendState = blendState ?? RenderSupport.DefaultBlendState;
            _samplerState = samplerState ?? RenderSupport.DefaultSamplerState;
            _rasterizerState = rasterizerState ?? RenderSupport.DefaultRasterizerState;
            _stencilState = stencilState ?? RenderSupport.DefaultStencilState;
            _effect = effect;
            _texture = null;
            // Begin does not reset counts or offsets, so the buffers keep filling across batches
            // until one runs out of room.
            _primitiveType = PrimitiveType.Undefined;
        }

        public void End()
        {
            // Nothing is drawn when no indices are pending, and the buffers stay mapped.
            if (_indexCount > 0)
            {
                _streamingIndexBuffer.UnMap();
                _streamingVertexBuffer.UnMap();
                RenderPrimitives();
                _streamingIndexBuffer.Map();
                _streamingVertexBuffer.Map();
            }
        }

        public RenderSupport GetRenderSupport()
        {
            return RenderSupport;
        }

        public void PrepareBatch(PrimitiveType primitiveType, Texture2D texture, int indicesCount,
            int verticesCount)
        {
            // Capacities are checked in entries: indices for the index buffer, vertices for the
            // vertex buffer.
            if (!_streamingIndexBuffer.CheckCapacity(indicesCount) ||
                !_streamingVertexBuffer.CheckCapacity(verticesCount))
            {
                _streamingIndexBuffer.UnMap();
                _streamingVertexBuffer.UnMap();

                if (_indexCount > 0)
                    RenderPrimitives();

                // The new type and texture are adopted with zeroed offsets, so allocations after
                // Remap are numbered from the start.
                _primitiveType = primitiveType;
                _currentVertex = 0;
                _currentIndex = 0;

                _texture = texture;
                _streamingIndexBuffer.Remap();
                _streamingVertexBuffer.Remap();
            }
            else
            {
                // One draw uses one texture and one primitive type, so pending work is drawn
                // before switching.
                if (_texture != (Texture)texture || _primitiveType != primitiveType)
                {
                    if (_indexCount > 0)
                    {
                        _streamingIndexBuffer.UnMap();
                        _streamingVertexBuffer.UnMap();
                        RenderPrimitives();
                        _streamingIndexBuffer.Map();
                        _streamingVertexBuffer.Map();
                    }

                    _primitiveType = primitiveType;
                    _texture = texture;
                }
            }
        }

        /// <summary>
        /// No capacity check here; PrepareBatch with the same counts must come first.
        /// </summary>
        public PrimitiveBuffer AllocBuffer(int indicesCount, int verticesCount)
        {
            var result = new PrimitiveBuffer
            {
                BaseVertex = _currentVertex,
                Indices = _streamingIndexBuffer.Alloc(indicesCount),
                Vertices = _streamingVertexBuffer.Alloc(verticesCount)
            };

            _indexCount += indicesCount;
            _currentVertex += verticesCount;
            return result;
        }

        private void RenderPrimitives()
        {
            _device.ProjectionState = _projectionState;
            _device.BlendState = _blendState;
            _device.RasterizerState = _rasterizerState;
            _device.StencilState = _stencilState;
            _device.SamplerStates[0] = _samplerState;
            _device.Textures[0] = _texture;

            if (_effect != null)
                _effect.Begin();

            _device.Indices = _streamingIndexBuffer.Buffer as IndexBuffer;
            _device.SetVertexBuffer(_streamingVertexBuffer.Buffer as VertexBuffer);
            _device.DrawIndexedPrimitives(_primitiveType, _currentIndex, _indexCount);

            if (_effect != null)
                _effect.End();

            // The drawn range is skipped: if 300 indices are drawn from 0, the next draw starts at
            // index 300.
            _currentIndex += _indexCount;
            _indexCount = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // Each buffer is unmapped before it is disposed.
            _streamingIndexBuffer.UnMap();
            _streamingIndexBuffer.Dispose();
            _streamingVertexBuffer.UnMap();
            _streamingVertexBuffer.Dispose();
        }
    }
}
