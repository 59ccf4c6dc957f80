/*
 * Builds a 2D orthographic projection from a rectangle as four floats: x scale, y scale, x offset
 * and y offset.
 */
using Pulse.Graphics.States;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL.States
{
    /// <summary>
    /// OpenGl implementation of projection state
    /// </summary>
    public class OpenGlProjectionState : ProjectionState
    {
        internal float[] Projection;

        public OpenGlProjectionState(ProjectionDescription description)
            : base(description)
        {
            RectangleF r = description.ParallelProjection;

            // Bottom and top are passed as Y + Height and Y. This flips the y axis, so Y maps to
            // +1 and Y + Height maps to −1 in clip space.
            Projection = CalcParallelProj(r.X, r.X + r.Width, r.Y + r.Height, r.Y);
        }

        private static float[] CalcParallelProj(float left, float right, float bottom, float top)
        {
            float[] projMatrix = new float[4];

            float height = top - bottom;
            float width = right - left;

            // For the rectangle (0, 0, 800, 600), width is 800 and height is −600, giving 0.0025,
            // about −0.00333, −1 and 1. A zero width or height divides by zero and yields infinite
            // or NaN entries.
            projMatrix[0] = 2.0f/width;
            projMatrix[1] = 2.0f/height;
            projMatrix[2] = -(right + left) / width;
            projMatrix[3] = -(top + bottom) / height;

            return projMatrix;
        }
    }
}
