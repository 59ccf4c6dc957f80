/*
 * Streams quad vertices straight into a mapped dynamic vertex buffer through StreamingBuffer and
 * draws them as triangle lists with RenderSupport's shared quad index buffer. The buffer stays
 * mapped while callers write. Each draw unmaps it, draws the pending indices, and maps it again.
 * PrepareBatch draws and remaps when the buffer lacks room for the quads' vertices, and on a
 * texture change it only draws. Begin only sets states, so filling continues across batches.
 */
using System;
using Pulse.Graphics.States;

namespace Pulse.Graphics.Batching
{
    public class StreamingQuadBatcher : Disposable, IQuadBatcher
    {
        private const int MaxQuads = 10922;

        private readonly IGraphicsDevice _device;
        private readonly StreamingBuffer _streamingBuffer;

        private ProjectionState _projectionState;
        private BlendState _blendState;
        private SamplerState _samplerState;
        private RasterizerState _rasterizerState;
        private StencilState _stencilState;
        private Effect _effect;
        private Texture _texture;
        /// <summary>
        /// _indexCount counts indices of quads allocated since the last draw. _currentIndex is
        /// where those quads start in the shared index buffer, counted from the last Remap.
        /// </summary>
        private int _currentIndex;
        private int _indexCount;

        public readonly RenderSupport RenderSupport;

        public StreamingQuadBatcher(RenderSupport renderSupport, VertexDescription description)
        {
            RenderSupport = renderSupport;
            
            _device = renderSupport.GraphicsDevice;
            var vertexBufferStreaming = _device.CreateVertexBuffer(description, MaxQuads * 4, BufferUsage.Dynamic);
            _streamingBuffer = new StreamingBuffer(_device, vertexBufferStreaming);
            // Mapped from the start so AllocBuffer can write at once.
            _streamingBuffer.Map();
        }

        public void Begin(BlendState blendState, SamplerState samplerState, RasterizerState rasterizerState,
                          StencilState stencilState, ProjectionState projectionState, Effect effect)
        {
            _projectionState = projectionState ?? RenderSupport.DefaultProjectionState;
            _blendState      = blendState      ?? RenderSupport.DefaultBlendState;
            _samplerState    = samplerState   ?? RenderSupport.DefaultSamplerState;
            _rasterizerState = rasterizerState ?? RenderSupport.DefaultRasterizerState;
            _stencilState    = stencilState    ?? RenderSupport.DefaultStencilState;
            _effect          = effect;
            _texture = null;
        }

        public void End()
        {
            // Nothing is drawn when no quads are pending, and the buffer stays mapped.
            if (_indexCount > 0)
            {
                _streamingBuffer.UnMap();
                RenderQuads();
                _streamingBuffer.Map();
            }
        }

        public RenderSupport GetRenderSupport()
        {
            return RenderSupport;
        }

        public void PrepareBatch(Texture2D texture, int quadCount)
        {
            // Capacity is checked in vertices, 4 per quad.
            if (!_streamingBuffer.CheckCapacity(quadCount * 4))
            {
                _streamingBuffer.UnMap();

                if (_indexCount > 0)
                    RenderQuads();

                _texture = texture;
                // Reset together with Remap, so the next draw starts at the beginning of the
                // shared index buffer.
                _currentIndex = 0;
                _streamingBuffer.Remap();
            }
            else if (_texture != (Texture)texture)
            {
                if (_indexCount > 0)
                {
                    _streamingBuffer.UnMap();
                    RenderQuads();
                    _streamingBuffer.Map();
                }
                
                _texture = texture;
            }
        }

        /// <summary>
        /// No capacity check; PrepareBatch with the same count must come first. Each quad adds 6
        /// indices and takes 4 vertices.
        /// </summary>
        public IntPtr AllocBuffer(int quadCount)
        {
            _indexCount += quadCount * 6;
            return _streamingBuffer.Alloc(quadCount * 4);
        }

        private void RenderQuads()
        {
            _device.ProjectionState  = _projectionState;
            _device.BlendState       = _blendState;
            _device.RasterizerState  = _rasterizerState;
            _device.StencilState     = _stencilState;
            _device.SamplerStates[0] = _samplerState;
            _device.Textures[0]      = _texture;

            if (_effect != null)
                _effect.Begin();

            _device.Indices = RenderSupport.QuadIndices.IndexBuffer;
            _device.SetVertexBuffer(_streamingBuffer.Buffer as VertexBuffer);
            _device.DrawIndexedPrimitives(PrimitiveType.TriangleList, _currentIndex, _indexCount);

            if (_effect != null)
                _effect.End();

            // Example: after 100 quads are drawn from 0, _currentIndex is 600 and the next draw
            // starts there.
            _currentIndex += _indexCount;
            _indexCount = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // Unmapped before the buffer is disposed.
            _streamingBuffer.UnMap();
            _streamingBuffer.Dispose();
        }
    }
}
