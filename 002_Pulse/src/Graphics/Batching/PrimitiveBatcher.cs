/*
 * Collects indexed primitives in pinned CPU arrays and draws them with one call per texture and
 * primitive type. A caller calls PrepareBatch with the counts it needs, then AllocBuffer, and
 * writes vertices and indices through the returned pointers. Flush uploads the pending indices
 * into a dynamic index buffer and draws the vertices straight from pinned memory, using the states
 * captured at Begin. End flushes, and so does any change of texture or primitive type or a lack of
 * capacity.
 */
using System;
using System.Runtime.InteropServices;
using Pulse.Graphics.States;


namespace Pulse.Graphics.Batching
{
    public class PrimitiveBatcher : Disposable, IPrimitiveBatcher
    {
        /// <summary>
        /// 65536 entries, the range of a 16-bit index; it caps both the vertex array and the index
        /// array.
        /// </summary>
        private const int MaxIndices = (ushort.MaxValue + 1);

        /// <summary>
        /// The IndexSize value as an int, used as the byte width of one index in the array size and
        /// pointer arithmetic.
        /// </summary>
        private readonly int _indexSize;
        private readonly VertexDescription _vertexDescription;
        private readonly IGraphicsDevice _device;
        private readonly IndexBuffer _indexBuffer;
        private readonly byte[] _indices;
        private readonly unsafe byte* _verticesPointer;
        private readonly unsafe byte* _indicesPointer;
        private GCHandle _verticesHandle;
        private GCHandle _indicesHandle;

        private ProjectionState _projectionState;
        private BlendState _blendState;
        private SamplerState _samplerState;
        private RasterizerState _rasterizerState;
        private StencilState _stencilState;
        private Effect _effect;
        private Texture _texture;
        private PrimitiveType _primitiveType;
        private int _currentVertex;
        private int _currentIndex;

        public readonly RenderSupport RenderSupport;

        public unsafe PrimitiveBatcher(RenderSupport renderSupport, IndexSize indexSize, VertexDescription description)
        {
            RenderSupport = renderSupport;
            _device = renderSupport.GraphicsDevice;
            _indexSize = (int)indexSize;
            _vertexDescription = description;
            var vertices = new byte[MaxIndices * description.Stride];
            _indices = new byte[MaxIndices * _indexSize];
            // The buffer uses the same index size as the CPU array.
            _indexBuffer = _device.CreateIndexBuffer(indexSize, MaxIndices, BufferUsage.Dynamic);

            // Both arrays stay pinned until Dispose, so the raw pointers below remain valid
            // between calls.
            _verticesHandle = GCHandle.Alloc(vertices, GCHandleType.Pinned);
            _verticesPointer = (byte*)_verticesHandle.AddrOfPinnedObject();
            _indicesHandle = GCHandle.Alloc(_indices, GCHandleType.Pinned);
            _indicesPointer = (byte*)_indicesHandle.AddrOfPinnedObject();
        }

        public void Begin(BlendState blendState, SamplerState samplerState, RasterizerState rasterizerState,
            StencilState stencilState, ProjectionState projectionState, Effect effect)
        {
            _projectionState = projectionState ?? RenderSupport.DefaultProjectionState;
            _blendState = blendState ?? RenderSupport.DefaultBlendState;
            _samplerState = samplerState ?? RenderSupport.DefaultSamplerState;
            _rasterizerState = rasterizerState ?? RenderSupport.DefaultRasterizerState;
            _stencilState = stencilState ?? RenderSupport.DefaultStencilState;
            // Effect has no default: null means draw without one.
            _effect = effect;
            _texture = null;
            // Cleared so the first PrepareBatch always sees a change; its Flush does nothing
            // because no indices are pending yet.
            _primitiveType = PrimitiveType.Undefined;
            _currentIndex = 0;
            _currentVertex = 0;
        }

        public void End()
        {
            Flush();
        }

        
        public RenderSupport GetRenderSupport()
        {
            return RenderSupport;
        }

        /// <summary>
        /// Flushes on a change of texture or primitive type, or when vertices or indices would pass
        /// 65536.
        /// </summary>
        public void PrepareBatch(PrimitiveType primitiveType, Texture2D texture, int indicesCount, int verticesCount)
        {
            // Example: with 65000 vertices pending, a request for 600 gives 65600 > 65536, so the
            // pending batch is flushed first.
            if (_texture != texture || _primitiveType != primitiveType || _currentVertex + verticesCount > MaxIndices
                || _currentIndex + indicesCount > MaxIndices)
            {
                Flush();
                _texture = texture;
                _primitiveType = primitiveType;
            }
        }

        /// <summary>
        /// No capacity check here; PrepareBatch with the same counts must come first. BaseVertex is
        /// the number of vertices already pending: after 10 vertices it is 10, and Vertices points
        /// 10 strides into the array.
        /// </summary>
        public unsafe PrimitiveBuffer AllocBuffer(int indicesCount, int verticesCount)
        {
            var output = new PrimitiveBuffer
            {
                BaseVertex = _currentVertex,
                Indices = (IntPtr)(_indicesPointer + _indexSize * _currentIndex),
                Vertices = (IntPtr)(_verticesPointer + _vertexDescription.Stride * _currentVertex)
            };

            _currentIndex += indicesCount;
            _currentVertex += verticesCount;

            return output;
        }

        private unsafe void Flush()
        {
            // An empty batch issues no state changes and no draw.
            if (_currentIndex > 0)
            {
                _device.ProjectionState = _projectionState;
                _device.BlendState = _blendState;
                _device.RasterizerState = _rasterizerState;
                _device.StencilState = _stencilState;
                _device.SamplerStates[0] = _samplerState;
                _device.Textures[0] = _texture;

                if (_effect != null)
                    _effect.Begin();

                // Only the pending _currentIndex indices are uploaded before the buffer is bound.
                _indexBuffer.SetData(_indices, _currentIndex);
                _device.Indices = _indexBuffer;

                _device.DrawIndexedUserPrimitives(_primitiveType, _vertexDescription, (IntPtr)_verticesPointer,
                    _currentVertex, 0, _currentIndex);

                if (_effect != null)
                    _effect.End();

                // Texture and primitive type stay set, so later allocations keep filling the same
                // kind of batch.
                _currentIndex = 0;
                _currentVertex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _indexBuffer.Dispose();
            // Freeing the handles unpins the arrays, so the stored pointers must not be used
            // afterwards.
            _indicesHandle.Free();
            _verticesHandle.Free();
        }
    }
}
