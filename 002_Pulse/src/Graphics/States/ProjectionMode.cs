/*
 * Projection choice: parallel or perspective.
 */
namespace Pulse.Graphics.States
{
    public enum ProjectionMode
    {
        Parallel,
        Perspective
    }
}
