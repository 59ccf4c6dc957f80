using System;

namespace Pulse.Graphics.States
{
    /// <summary>
    /// Stencil test: Function compares ReferenceValue with the stored value (both masked by Mask),
    /// and the operations say what is written (through WriteMask) when the test fails, when the
    /// depth test fails, and when both pass.
    /// </summary>
    public struct StencilDescription : IGraphicsResourceDescription
    {
        public bool Enable;
        public int ReferenceValue;
        public UInt32 Mask;
        public UInt32 WriteMask;
        public CompareFunction Function;
        public StencilOperation Fail;
        public StencilOperation ZFail;
        public StencilOperation ZPass;

        /// <summary>
        /// No test, and the buffer is left unchanged.
        /// </summary>
        public static readonly StencilDescription Disabled = new StencilDescription
        {
            Enable = false,
            ReferenceValue = 0,
            Mask = UInt32.MaxValue,
            WriteMask = UInt32.MaxValue,
            Function = CompareFunction.Always,
            Fail = StencilOperation.Keep,
            ZFail = StencilOperation.Keep,
            ZPass = StencilOperation.Keep
        };
    }
}
