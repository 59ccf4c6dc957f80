using Pulse;
using BelviRen.Common.Portable.Play.PhysicsSystem;

namespace BelviRen.Play.PhysicsSystem
{
    /// <summary>
    /// The other object is received as an ICollidable, so both sides of a collision share this
    /// interface.
    /// </summary>
    public interface ICollidable
    {
        /// <summary>
        /// Notify the object that a collision with another object occurred.
        /// </summary>
        /// <param name="other">Object with which the collision occurred.</param>
        /// <param name="normal">Vector normal to the collision boundary.</param>
        void OnCollide(ICollidable other, Vector2D normal);
    }
}
