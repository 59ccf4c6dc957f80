/*
 * Abstract graphics device. It raises events when the device or its context becomes ready or is
 * lost. It holds the current program, render states, index buffer, and bound textures and
 * samplers. It creates programs, states, textures, render targets and buffers, and it draws.
 * DrawPrimitives and DrawIndexedPrimitives take no buffer as an argument, so they draw from
 * whatever SetVertexBuffer and Indices set before them.
 */
using System;

using Pulse.Graphics.States;

namespace Pulse.Graphics
{
    public interface IGraphicsDevice : IDisposable
    {
        event Action
            DeviceReady,
            DeviceLost,
            GraphicsContextualReady,
            GraphicsContextualLost;

        GraphicsDeviceStatus Status { get; }

        IProgram Program { get; set; }

        ProjectionState ProjectionState { get; set; }

        BlendState BlendState { get; set; }

        StencilState StencilState { get; set; }

        RasterizerState RasterizerState { get; set; }
        IndexBuffer Indices { get; set; }

        GraphicsDeviceInfo Info { get; }

        Texture[] Textures { get; }
        SamplerState[] SamplerStates { get; }

        AbstractProgram CreateProgram(ProgramDescription description);

        T CreateState<T>(IGraphicsResourceDescription description) where T : class;

        /// <summary>
        /// The texture is built from raw pixels at data, in the given format and size.
        /// premultipliedAlpha says whether the color channels in data are already multiplied by
        /// alpha.
        /// </summary>
        T CreateTexture<T>(SurfaceFormat format, int width, int height, bool premultipliedAlpha, IntPtr data)
            where T : Texture;

        T CreateRenderTarget<T>(int width, int height, bool premultiplied) where T : Texture;
        T CreateRenderTarget<T>(SurfaceFormat format, int width, int height, bool premultiplied) where T : Texture;

        /// <summary>
        /// IndexSize gives the bytes per index, so 100 UnsignedShort indices take 2 × 100 = 200
        /// bytes.
        /// </summary>
        IndexBuffer CreateIndexBuffer(IndexSize size, int indexCount, BufferUsage usage);

        VertexBuffer CreateVertexBuffer(VertexDescription description, int vertexCount, BufferUsage usage);

        void SetRenderTarget(RenderTarget2D renderTarget);

        void Reset();

        void SetVertexBuffer(VertexBuffer buffer);
        
        void Clear(Color color);

        /// <summary>
        /// Only the planes flagged in plane are cleared. For example, Color | Stencil (5) leaves
        /// depth untouched; depth and stencil are the fill values.
        /// </summary>
        void Clear(ClearPlane plane, Color color, float depth, int stencil);

        void DrawPrimitives(PrimitiveType primitiveType, int startVertex,
            int primitiveCount);

        /// <summary>
        /// The user variants read vertices from memory at vertexData, laid out by description,
        /// instead of from a bound vertex buffer.
        /// </summary>
        void DrawUserPrimitives(PrimitiveType primitiveType, VertexDescription description, IntPtr vertexData,
            int startVertex, int primitiveCount);

        void DrawIndexedPrimitives(PrimitiveType primitiveType, int startIndex, int primitiveCount);

        void DrawIndexedUserPrimitives(PrimitiveType primitiveType, VertexDescription description, IntPtr vertexData,
            int vertexCount, int startIndex, int primitiveCount);
    }
}
