/*
 * Quad batcher that prepares a batch for a texture and returns raw buffer space by quad count.
 */
using System;

namespace Pulse.Graphics.Batching
{
    public interface IQuadBatcher : IBatcher, IDisposable
    {
        void PrepareBatch(Texture2D texture, int quadCount);

        IntPtr AllocBuffer(int quadCount);
    }
}
