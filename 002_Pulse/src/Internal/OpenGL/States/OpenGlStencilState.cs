/*
 * Translates a stencil description into the OpenGL ES comparison function, operations and masks
 * once, at construction. The fields line up with the arguments of glStencilFunc, glStencilOp and
 * glStencilMask, and no GL object is held.
 */
using Pulse.Graphics.States;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL.States
{
    /// <summary>
    /// OpenGl implementation of stencil state
    /// </summary>
    internal class OpenGlStencilState : StencilState
    {
        internal bool Enable;
        internal StencilFunction StencilFunction;
        internal StencilOp FailStencilOperation;
        internal StencilOp ZFailStencilOperation;
        internal StencilOp ZPassStencilOperation;
        /// <summary>
        /// The reference value is copied unchanged, and GL clamps it to the stencil buffer's range
        /// when testing.
        /// </summary>
        internal int ReferenceValue;
        internal int Mask;
        internal int WriteMask;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="description"></param>
        public OpenGlStencilState(IGraphicsDevice device, StencilDescription description)
            : base(device, description)
        {
            Enable = description.Enable;
            StencilFunction = OpenGlHelper.CompareFunc2Gl(description.Function);
            ReferenceValue = description.ReferenceValue;
            // The casts reinterpret the masks as int. A full 32-bit mask of all ones becomes −1,
            // which keeps the same bits that GL applies.
            Mask = (int) description.Mask;
            WriteMask = (int) description.WriteMask;
            // Fail, ZFail and ZPass match glStencilOp's three cases: the stencil test fails, the
            // stencil test passes but the depth test fails, and both tests pass.
            FailStencilOperation = OpenGlHelper.StencilOperation2Gl(description.Fail);
            ZFailStencilOperation = OpenGlHelper.StencilOperation2Gl(description.ZFail);
            ZPassStencilOperation = OpenGlHelper.StencilOperation2Gl(description.ZPass);
        }

        /// <summary>
        /// From <see cref="IContextResource"/>
        /// </summary>
        protected override void OnContextLost()
        {
        }

        /// <summary>
        /// From <see cref="IContextResource"/>
        /// </summary>
        protected override void OnContextReady()
        {
        }
    }
}
