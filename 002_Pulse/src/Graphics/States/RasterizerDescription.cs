namespace Pulse.Graphics.States
{
    /// <summary>
    /// Scissor test and viewport; a disabled viewport covers the whole target.
    /// </summary>
    public struct RasterizerDescription : IGraphicsResourceDescription
    {
        public bool ScissocTestEnable;
        public Rectangle Scissor;
        public bool ViewPortEnable;
        public ViewPort ViewPort;

        public static readonly RasterizerDescription ScissorDisableViewPortDisable = new RasterizerDescription();

        public static readonly RasterizerDescription ScissorDisableViewPortEnable = new RasterizerDescription { ViewPortEnable = true };
    }
}
