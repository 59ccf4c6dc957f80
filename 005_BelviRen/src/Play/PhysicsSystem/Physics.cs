/*
 * Owns the Box2D world and acts as its contact listener. Bodies and shapes are created through
 * this class. Update steps the world by the frame time. During each step, BeginContact passes each
 * colliding pair to both ICollidable objects, each with the normal pointing from its own side.
 * PreSolve turns off the physical response for powerups touching anything except the background.
 * It also does so for the player hitting a barrier while the player is not killed by obstacles.
 */
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Graphics.Primitives;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Powerups;

namespace BelviRen.Play.PhysicsSystem
{
    public class Physics : IContactListener
    {
        /// <summary>
        /// 100 scene units make one physics unit. This matches the ×0.01 and ×100 conversions used
        /// throughout.
        /// </summary>
        public const float Scale = 100f;
        public const float InvScale = 1/100f;
        /// <summary>
        /// Static and writable. TankEnemyVehicle reads it once, into MoveSpeed.
        /// </summary>
        public static float DistanceScale;

        private World _world;
        private DebugDraw _debugDraw;

        public World World { get { return _world; } }

        public void Create()
        {
            // No gravity, and the false argument turns off sleeping for the whole world.
            _world = new World(Vector2.Zero, false);
            _world.ContactListener = this;
        }

        public void Destroy()
        {
        }

        public void Update(GameTime time)
        {
            // Uses a variable time step from the frame time, with 6 velocity iterations and 2
            // position iterations.
            _world.Step((float)time.ElapsedTime.TotalSeconds, 6, 2);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
        }

        public Shape CreateBox(Vector2D size)
        {
            float width = size.X * 0.5f;
            float height = size.Y * 0.5f;
            PolygonShape shape = new PolygonShape();
            // The centre is offset by the half extents, so the box covers (0,0) to size in body
            // space. For size (1.2, 2), it spans 0–1.2 by 0–2. This puts the body origin at a
            // corner.
            shape.SetAsBox(width, height, new Vector2(width, height), 0);
            return shape;
        }

        public Shape CreateLine(Vector2D from, Vector2D to)
        {
            EdgeShape shape = new EdgeShape();
            shape.Set(new Vector2(@from.X, @from.Y), new Vector2(to.X, to.Y));
            return shape;
        }

        public Body CreateBody(BodyDef body)
        {
            return _world.CreateBody(body);
        }

        public void DestroyBody(Body body)
        {
            _world.DestroyBody(body);
        }

        public void BeginContact(Contact contact)
        {
            ICollidable fix1 = (ICollidable) contact.GetFixtureA().GetBody().GetUserData();
            ICollidable fix2 = (ICollidable) contact.GetFixtureB().GetBody().GetUserData();
            // Both bodies need ICollidable user data; a body with null user data is ignored. A
            // user data object of any other type would make the cast throw.
            if (fix1 != null && fix2 != null)
            {
                WorldManifold manifold;
                contact.GetWorldManifold(out manifold);
                // The world normal points from A to B. B receives the negated normal, so each side
                // sees the direction from itself toward the other.
                fix1.OnCollide(fix2, new Vector2D(manifold._normal.X, manifold._normal.Y));
                fix2.OnCollide(fix1, new Vector2D(-manifold._normal.X, -manifold._normal.Y));
            }
        }

        public void EndContact(Contact contact)
        {
        }

        public void PreSolve(Contact contact, ref Manifold oldManifold)
        {
            Fixture fixtureA = contact.GetFixtureA();
            Fixture fixtureB = contact.GetFixtureB();
            Body bodyA = fixtureA.GetBody();
            Body bodyB = fixtureB.GetBody();
            ICollidable fix1 = (ICollidable)bodyA.GetUserData();
            ICollidable fix2 = (ICollidable)bodyB.GetUserData();
            if (fix1 != null && fix2 != null)
            {
                // Disabling a contact only removes the physical response for this step.
                // BeginContact has already reported the contact to both sides.
                if (IsPowerupCollidingWithAnythingButBackground(fix1, fix2))
                    contact.SetEnabled(false);

                // Player-vs-barrier contacts stay solid unless IsNotKilledByObstacles is true.
                if (IsPlayerCollidingWithBarrier(fix1, fix2))
                {
                    PlayerVehicle player = (fix1 as PlayerVehicle) ?? (fix2 as PlayerVehicle);
                    contact.SetEnabled(!player.IsNotKilledByObstacles);
                }
            }
        }

        private bool IsPowerupCollidingWithAnythingButBackground(ICollidable one, ICollidable other)
        {
            // Checked in both orders, because Box2D does not fix which fixture is A.
            return (one is Powerup && !(other is Background)) ||
                   (other is Powerup && !(one is Background));
        }

        private bool IsPlayerCollidingWithBarrier(ICollidable one, ICollidable other)
        {
            return (one is PlayerVehicle && other is Barrier) ||
                   (other is PlayerVehicle && one is Barrier);
        }

        public void PostSolve(Contact contact, ref ContactImpulse impulse)
        {
        }
    }
}
