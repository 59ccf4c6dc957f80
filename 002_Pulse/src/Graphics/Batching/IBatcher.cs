/*
 * Contracts for batched drawing: Begin receives every render state and an effect for the batch,
 * and End closes the batch. The primitive variant adds PrepareBatch and AllocBuffer for a
 * primitive type, a texture, and index and vertex counts.
 */
using System;

using Pulse.Graphics.States;

namespace Pulse.Graphics.Batching
{
    public interface IBatcher : IDisposable
    {                      
        RenderSupport GetRenderSupport();

        void Begin(BlendState blendState, SamplerState samplerState, RasterizerState rasterizerState,
            StencilState stencilState, ProjectionState projectionState, Effect effect);

        void End();
    }

    public interface IPrimitiveBatcher : IBatcher, IDisposable
    {
        void PrepareBatch(PrimitiveType primitiveType, Texture2D texture, int indicesCount, int verticesCount);

        PrimitiveBuffer AllocBuffer(int indicesCount, int verticesCount);
    }
}
