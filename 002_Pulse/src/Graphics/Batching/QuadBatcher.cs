/*
 * Collects quads in one pinned CPU vertex array and draws them as triangle lists. It uses the
 * shared quad index buffer from RenderSupport instead of indices of its own. Each quad takes 4
 * vertices and 6 indices. PrepareBatch flushes on a texture change or when the array would
 * overflow, AllocBuffer then hands out the pointer for writing the vertices, and End flushes.
 */
using System;
using System.Runtime.InteropServices;
using Pulse.Graphics.States;

namespace Pulse.Graphics.Batching
{
    public class QuadBatcher : Disposable, IQuadBatcher
    {
        /// <summary>
        /// 10922 quads take 43688 vertices and 65532 indices.
        /// </summary>
        private const int MaxQuads = 10922;

        private readonly VertexDescription _vertexDescription;
        private readonly IGraphicsDevice _device;
        private readonly unsafe byte* _pointer;
        private GCHandle _handle;

        private ProjectionState _projectionState;
        private BlendState _blendState;
        private SamplerState _samplerState;
        private RasterizerState _rasterizerState;
        private StencilState _stencilState;
        private Effect _effect;
        private Texture _texture;
        private int _currentVertex;
        private int _currentIndex;

        public readonly RenderSupport RenderSupport;

        public unsafe QuadBatcher(RenderSupport renderSupport, VertexDescription description)
        {
            // The array holds MaxQuads*4 vertices of the given stride and stays pinned until
            // Dispose.
            const int maxVertices = MaxQuads*4;
            RenderSupport = renderSupport;
            _vertexDescription = description;
            _device = renderSupport.GraphicsDevice;
            var vertices = new byte[maxVertices * _vertexDescription.Stride];
            _handle = GCHandle.Alloc(vertices, GCHandleType.Pinned);
            _pointer = (byte*)_handle.AddrOfPinnedObject();
        }

        public void Begin(BlendState blendState, SamplerState samplerState, RasterizerState rasterizerState,
                          StencilState stencilState, ProjectionState projectionState, Effect effect)
        {
            _projectionState = projectionState ?? RenderSupport.DefaultProjectionState;
            _blendState      = blendState      ?? RenderSupport.DefaultBlendState;
            _samplerState    = samplerState    ?? RenderSupport.DefaultSamplerState;
            _rasterizerState = rasterizerState ?? RenderSupport.DefaultRasterizerState;
            _stencilState    = stencilState    ?? RenderSupport.DefaultStencilState;
            _effect          = effect;
            // A null texture makes the first PrepareBatch flush, which does nothing on an empty
            // batch, and then set the texture.
            _texture         = null;
            _currentIndex    = 0;
            _currentVertex   = 0;
        }

        public void End()
        {
            Flush();
        }

        /// <summary>
        /// No capacity check; PrepareBatch with the same count must come first. Example: with 8
        /// vertices pending, 2 quads get the pointer at 8 strides, and the counts rise to 16
        /// vertices and 24 indices.
        /// </summary>
        public unsafe IntPtr AllocBuffer(int quadCount)
        {
            var offset = _vertexDescription.Stride * _currentVertex;
            _currentVertex += quadCount * 4;
            _currentIndex  += quadCount * 6;
            return (IntPtr)(_pointer + offset);
        }
        
        public RenderSupport GetRenderSupport()
        {
            return RenderSupport;
        }

        public void PrepareBatch(Texture2D texture, int quadCount)
        {
            // quadCount << 2 is quadCount*4 vertices. Example: 43680 pending plus 3 quads gives
            // 43692 > 43688, so the batch flushes first.
            if (_texture != (Texture)texture || _currentVertex + (quadCount << 2) > MaxQuads * 4)
            {
                Flush();
                _texture = texture;
            }
        }


        private unsafe void Flush()
        {
            if (_currentIndex > 0)
            {
                _device.ProjectionState = _projectionState;
                _device.BlendState      = _blendState;
                _device.RasterizerState = _rasterizerState;
                _device.StencilState    = _stencilState;
                _device.SamplerStates[0] = _samplerState;
                _device.Textures[0]     = _texture;

                if (_effect != null)
                    _effect.Begin();

                // Quads are drawn through the shared index buffer, with _currentIndex indices
                // starting at 0.
                _device.Indices = RenderSupport.QuadIndices.IndexBuffer;
                _device.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, _vertexDescription, (IntPtr)_pointer,
                                                  _currentVertex, 0, _currentIndex);

                if (_effect != null)
                    _effect.End();

                // The texture stays set, so later quads continue the same batch.
                _currentIndex  = 0;
                _currentVertex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _handle.Free();
        }
    }
}
