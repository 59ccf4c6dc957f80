/*
 * Exposes a position and a collision size, both as Vector2D, for physics measurement.
 */
using Pulse;

namespace BelviRen.Common.Portable.Play.PhysicsSystem
{
    public interface IMeasurable
    {
        Vector2D Position { get; }
        Vector2D CollisionSize { get; }
    }
}
