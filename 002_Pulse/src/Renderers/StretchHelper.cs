namespace Pulse.Renderers
{
    /// <summary>
    /// Scale that fits content into a box: Fill stretches each axis to the box, Fit keeps the
    /// aspect and fits whole, UniformToFill keeps the aspect and covers the box, None keeps
    /// the size; DownOnly and UpOnly forbid growing or shrinking.
    /// An empty box or empty content keeps the size.
    /// </summary>
    internal static class StretchHelper
    {
        public static Vector2D Scale(float width, float height, Size box, StretchMode mode, StretchDirection direction)
        {
            if (mode == StretchMode.None || box.Width <= 0 || box.Height <= 0 || width <= 0 || height <= 0)
                return Vector2D.One;
            var scale = new Vector2D(box.Width / width, box.Height / height);
            if (mode == StretchMode.Fit)
                scale.X = scale.Y = System.Math.Min(scale.X, scale.Y);
            if (mode == StretchMode.UniformToFill)
                scale.X = scale.Y = System.Math.Max(scale.X, scale.Y);
            if (direction == StretchDirection.DownOnly)
                scale = new Vector2D(System.Math.Min(scale.X, 1f), System.Math.Min(scale.Y, 1f));
            else if (direction == StretchDirection.UpOnly)
                scale = new Vector2D(System.Math.Max(scale.X, 1f), System.Math.Max(scale.Y, 1f));
            return scale;
        }

        /// <summary>
        /// Start of content of the given length in room of the given size: 0, centred, or at the end.
        /// </summary>
        public static float Align(float length, int room, bool center, bool end)
        {
            if (center)
                return (room - length) * 0.5f;
            return end ? room - length : 0f;
        }
    }
}
