using Pulse.Graphics.States;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL.States
{
    /// <summary>
    /// OpenGl impl of <see cref="RasterizerState"/>
    /// </summary>
    internal class OpenGlRasterizerState : RasterizerState
    {
        public readonly bool ScissorEnable;
        public readonly bool ViewPortEnable;
        public readonly Rectangle Scissor;
        public readonly ViewPort ViewPort;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="description"></param>
        public OpenGlRasterizerState(OpenGlAbstractGraphicsDevice device, RasterizerDescription description)
            : base(device, description)
        {
            // Values are copied as given; the viewport and scissor only take effect when the
            // device applies this state.
            ScissorEnable = description.ScissocTestEnable;
            ViewPortEnable = description.ViewPortEnable;
            ViewPort = description.ViewPort;
            Scissor = description.Scissor;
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
