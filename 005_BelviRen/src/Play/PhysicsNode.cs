/*
 * Connects a scene node to a Box2D body. Create finds the node's optional "body" and "collision"
 * children, falling back to the node itself for either. It records the offset between them and
 * sizes a box fixture from the collision bounds in physics units. TransformNode2Body copies the
 * body position back onto the node, scaling by 100 and removing the offset. Destroy removes the
 * body from the same Physics it was created in.
 */
using Box2D.XNA;
using Pulse;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Utils;

namespace BelviRen.Play
{
    public class PhysicsNode
    {
        private Physics _physics;
        private Vector2D _collisionOffset;
        private Node _node;
        private Body _body;
        private Vector2D _size;
        private Vector2D _collisionSize;

        public Body Body { get { return _body; } }

        public Vector2D Position
        {
            get { return new Vector2D(_body.Position.X, _body.Position.Y); }
            // The setter adds _collisionOffset, while the getter returns the body position
            // unchanged. For RawPosition, both the setter and the getter use the body position as
            // given.
            set { _body.Position = new Microsoft.Xna.Framework.Vector2(value.X, value.Y) + _collisionOffset.ToBox2DVector(); }
        }

        public Vector2D RawPosition
        {
            get { return new Vector2D(_body.Position.X, _body.Position.Y); }
            set { _body.Position = new Microsoft.Xna.Framework.Vector2(value.X, value.Y); }
        }

        public Vector2D CollisionOffset
        {
            get { return _collisionOffset; }
        }
        public Vector2D CollisionSize
        {
            get { return _collisionSize; }
        }

        public Vector2D Size
        {
            get { return _size; }
        }

        public PhysicsNode()
        {
        }

        public void Create(Node node, Physics physics, BodyType type, bool sensor, ICollidable collidable)
        {
            _node = node;
            _physics = physics;

            // Without a "body" child, the node itself supplies the visual size.
            var body = node.FindById("body");
            if (body == null)
                body = node;

            // Without a "collision" child, the node itself is the collision area and the offset is
            // zero.
            Node collision = node.FindById("collision");
            if (collision == null)
                collision = node;

            _collisionOffset = collision.TransformModel.Position - body.TransformModel.Position;

            var bodySize = body.BoundingRect.Size;
            _size = new Vector2D(bodySize.Width, bodySize.Height);

            var collisionRect = collision.BoundingRect;
            // Converted to physics units: a 120×200 collision rect gives a 1.2×2 box.
            _collisionSize = new Vector2D(collisionRect.Width * 0.01f, collisionRect.Height * 0.01f);
            _body = CreatePhysics(_collisionSize, type, sensor);
            // Physics contact callbacks cast this user data back to ICollidable.
            _body.SetUserData(collidable);
        }

        public void Destroy()
        {
            _physics.DestroyBody(_body);
        }

        public void TransformNode2Body()
        {
            Microsoft.Xna.Framework.Vector2 bodyPosition = _body.Position;
            // Scales back up to scene units. A body at (1.5, 3) with offset (10, 0) places the
            // node at (140, 300).
            _node.TransformModel.Position = new Vector2D(bodyPosition.X*100f, bodyPosition.Y*100f) - _collisionOffset;
        }

        private Body CreatePhysics(Vector2D size, BodyType bodyType, bool sensor)
        {
            // Sleep is disabled and rotation is fixed. Bullet mode gives this fast-moving body
            // continuous collision checks.
            BodyDef bodyDef = new BodyDef
            {
                type = bodyType,
                allowSleep = false,
                fixedRotation = true,
                bullet = true
            };
            Body body = _physics.CreateBody(bodyDef);

            // No friction and full restitution, so touching bodies do not slow each other down and
            // they bounce elastically.
            FixtureDef fixtureDef = new FixtureDef
            {
                shape = _physics.CreateBox(size),
                density = 1.0f,
                friction = 0f,
                restitution = 1f,
                isSensor = sensor
            };
            body.CreateFixture(fixtureDef);
            body.SetLinearDamping(0);
            // Recomputes the mass from the fixture density of 1.
            body.ResetMassData();
            return body;
        }
    }
}
