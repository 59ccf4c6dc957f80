/*
 * Owns the Box2D world and routes its contact events to game objects, which bodies carry as
 * ICollidable user data. BeginContact tells both objects about a new touch, giving them opposite
 * normals. PreSolve turns off the physical response between a powerup and anything that isn't
 * Background. Scale and InvScale convert between scene and physics units.
 */
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Pulse;
using Pulse.Graphics.Batching;
using BelviRen.Play.Powerups;

namespace BelviRen.Play.PhysicsSystem
{
    public class Physics : IContactListener
    {
        /// <summary>
        /// The two values must stay reciprocal: 250 scene units become 2.5 physics units, and back
        /// again.
        /// </summary>
        public const float Scale = 100f;
        public const float InvScale = 0.01f;

        public static float DistanceScale;

        World _world;

        DebugDraw _debugDraw;

        public World World
        {
            get { return _world; }
        }

        public void Create()
        {
            // Zero gravity. The world registers this object as its listener, so the callbacks
            // below run during Step.
            _world = new World(new Vector2(0, 0), false) { ContactListener = this };
        }

        public void Destroy()
        {
        }

        public void Update(GameTime time)
        {
            // Advances by the real frame time with 6 velocity and 2 position iterations.
            _world.Step((float)time.ElapsedTime.TotalSeconds, 6, 2);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
        }

        public Shape CreateBox(Vector2D size)
        {
            var width = size.X * 0.5f;
            var height = size.Y * 0.5f;

            var shape = new PolygonShape();
            // The box is offset by its half-size, so it spans 0 to size from the body origin
            // rather than being centered; a size of (2, 1) covers (0, 0) to (2, 1).
            shape.SetAsBox(width, height, new Vector2(width, height), 0.0f);
            return shape;
        }

        public Shape CreateLine(Vector2D from, Vector2D to)
        {
            var shape = new EdgeShape();
            shape.Set(new Vector2(from.X, from.Y), new Vector2(to.X, to.Y));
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

        #region IContactListener implementations

        public void BeginContact(Contact contact)
        {
            var fixtureA = contact.GetFixtureA();
            var fixtureB = contact.GetFixtureB();
            var obstacleA = (ICollidable)contact.GetFixtureA().GetBody().GetUserData();
            var obstacleB = (ICollidable)contact.GetFixtureB().GetBody().GetUserData();
            // Bodies without user data are skipped. Each side receives the other object: A gets
            // the manifold normal and B gets it negated.
            if (obstacleA != null && obstacleB != null)
            {
                WorldManifold manifold;
                contact.GetWorldManifold(out manifold);
                obstacleA.OnCollide(obstacleB, new Vector2D(manifold._normal.X, manifold._normal.Y));
                obstacleB.OnCollide(obstacleA, new Vector2D(-manifold._normal.X, -manifold._normal.Y));
            }
        }

        public void EndContact(Contact contact)
        {
        }

        public void PreSolve(Contact contact, ref Manifold oldManifold)
        {
            var a = contact.GetFixtureA().GetBody();
            var b = contact.GetFixtureB().GetBody();

            var obstacleA = (ICollidable)a.GetUserData();
            var obstacleB = (ICollidable)b.GetUserData();
            if (obstacleA != null && obstacleB != null)
            {
                // Box2D re-enables contacts each step, so this runs again every step. BeginContact
                // has already reported the touch, so powerups still receive OnCollide while
                // passing through.
                if (obstacleA is Powerup)
                {
                    if (!(obstacleB is Background))
                    {
                        contact.SetEnabled(false);
                    }
                }
                else if (obstacleB is Powerup)
                {
                    if (!(obstacleA is Background))
                    {
                        contact.SetEnabled(false);
                    }
                }
            }
        }

        public void PostSolve(Contact contact, ref ContactImpulse impulse)
        {
        }

        #endregion
    }
}
