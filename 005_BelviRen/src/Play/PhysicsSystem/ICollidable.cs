/*
 * Collision callback that receives the other collidable and a normal Vector2D.
 */
using Pulse;

namespace BelviRen.Play.PhysicsSystem
{
    public interface ICollidable
    {
        void OnCollide (ICollidable other, Vector2D normal);
    }
}
