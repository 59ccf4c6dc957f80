namespace Pulse.Graphics.States
{
    /// <summary>
    /// Projection of the scene onto the target: with Parallel mode, ParallelProjection is the area
    /// of scene coordinates that fills the target, its Y axis pointing down.
    /// </summary>
    public struct ProjectionDescription : IGraphicsResourceDescription
    {
        public ProjectionMode Mode;
        public RectangleF ParallelProjection;

        /// <summary>
        /// The unit square, until a real coordinate system is set.
        /// </summary>
        public static readonly ProjectionDescription Parallel = TwoDimensional(0f, 0f, 1f, 1f);

        public static ProjectionDescription TwoDimensional(float x, float y, float width, float height)
        {
            return TwoDimensional(new RectangleF(x, y, width, height));
        }

        public static ProjectionDescription TwoDimensional(RectangleF coordinateSystem)
        {
            return new ProjectionDescription { Mode = ProjectionMode.Parallel, ParallelProjection = coordinateSystem };
        }
    }
}
