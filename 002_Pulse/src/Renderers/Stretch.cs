namespace Pulse.Renderers
{
    /// <summary>
    /// Stretch arithmetic for callers outside the renderers.
    /// </summary>
    public static class Stretch
    {
        /// <summary>
        /// The inverse of the scale at which content of the given size is drawn in the box: a
        /// length of the content divided by it gives its length on screen.
        /// </summary>
        public static Vector2D CalculateInverseScale(StretchMode mode, StretchDirection direction, Size box, Size content)
        {
            var scale = StretchHelper.Scale(content.Width, content.Height, box, mode, direction);
            return new Vector2D(1f / scale.X, 1f / scale.Y);
        }
    }
}
