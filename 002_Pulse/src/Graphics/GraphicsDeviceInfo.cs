/*
 * Keeps device limits alongside per-frame draw statistics. DrawCall adds each draw's indices and
 * vertices to running totals and counts the call. EndFrame copies the totals into the Frame*
 * fields and zeroes them, so those fields show the last finished frame.
 */
using System.Diagnostics;

namespace Pulse.Graphics
{
    public struct GraphicsDeviceInfo
    {
        public RenderingApi RenderingApi;
        public GraphicsDeviceCapabilities Capabilities;
        public int MaxTextureUnit;
        public int MaxTextureSize;

        public int FrameDrawCallsCount;
        public int FrameIndicesCount;
        public int FrameVerticesCount;

        public int DrawCallsCount;

        private int _indicesCount;
        private int _verticesCount;

        /// <summary>
        /// The Conditional attribute removes calls to DrawCall and EndFrame unless Profile is
        /// defined where they are called, and then every counter stays zero.
        /// </summary>
        [Conditional("Profile")]
        public void DrawCall(int indicesCount, int verticesCount)
        {
            _indicesCount += indicesCount;
            _verticesCount += verticesCount;
            ++DrawCallsCount;
        }

        [Conditional("Profile")]
        public void EndFrame()
        {
            FrameDrawCallsCount = DrawCallsCount;
            FrameIndicesCount = _indicesCount;
            FrameVerticesCount = _verticesCount;

            DrawCallsCount = 0;
            _indicesCount = 0;
            _verticesCount = 0;
        }
    }
}
