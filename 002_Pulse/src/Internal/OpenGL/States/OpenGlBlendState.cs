/*
 * Converts a device-neutral blend description into OpenGL ES 2.0 enum values and per-channel flags
 * once, at construction. The stored fields can then be passed to GL calls without further mapping.
 * Color and alpha keep separate equations and factors, matching GL's separate blend-equation and
 * blend-function entry points. The context hooks are empty because the object holds only CPU
 * values and no GL handle.
 */
using Pulse.Graphics.States;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL.States
{
    /// <summary>
    /// OpenGl implementation of blend state
    /// </summary>
    internal class OpenGlBlendState : BlendState
    {
        /// <summary>
        /// These fields are assigned only in the constructor, so the description is read once.
        /// </summary>
        internal bool Enable;
        internal BlendEquationMode EquationMode;
        internal BlendEquationMode EquationAlphaMode;

        internal BlendingFactorSrc BlendFactorSrc;
        internal BlendingFactorSrc BlendAlphaFactorSrc;

        internal BlendingFactorDest BlendFactorDest;
        internal BlendingFactorDest BlendAlphaFactorDest;

        internal bool WriteMaskR;
        internal bool WriteMaskG;
        internal bool WriteMaskB;
        internal bool WriteMaskA;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="description"></param>
        public OpenGlBlendState(IGraphicsDevice device, BlendDescription description)
            : base(device, description)
        {
            Enable = description.Enable;
            // The color and alpha equations go through the same helper, which lets them differ
            // only when the description gives different functions.
            EquationMode = OpenGlHelper.BlendFunction2Gl(description.BlendFunction);
            EquationAlphaMode = OpenGlHelper.BlendFunction2Gl(description.BlendAlphaFunction);

            BlendFactorSrc = OpenGlHelper.BlendFactorSrc2Gl(description.SourceBlendFactor);
            BlendAlphaFactorSrc = OpenGlHelper.BlendFactorSrc2Gl(description.SourceAlphaBlendFactor);

            BlendFactorDest = OpenGlHelper.BlendFactorDst2Gl(description.DestinationBlendFactor);
            BlendAlphaFactorDest = OpenGlHelper.BlendFactorDst2Gl(description.DestinationAlphaBlendFactor);

            // Each ColorWriteMask flag becomes one bool, in the per-channel form that glColorMask
            // takes. For example, a mask with R, G and B but no A turns off alpha writes.
            WriteMaskR = (description.ColorWriteMask & ColorWriteMask.R) != 0;
            WriteMaskG = (description.ColorWriteMask & ColorWriteMask.G) != 0;
            WriteMaskB = (description.ColorWriteMask & ColorWriteMask.B) != 0;
            WriteMaskA = (description.ColorWriteMask & ColorWriteMask.A) != 0;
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
