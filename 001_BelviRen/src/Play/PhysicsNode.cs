/*
 * Binds a scene node to a Box2D body. Create measures the node's optional "body" and "collision"
 * children, builds a box body of the collision size in physics units, and tags it with the
 * collidable. TransformNode2Body copies the body position back onto the node, and Destroy removes
 * the body through the Physics given to Create.
 */
using Box2D.XNA;
using Pulse;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play
{
    public class PhysicsNode
    {
        Physics _physics;
        Vector2D _collisionOffset;
        Node _node;
        Body _body;

        Vector2D _size;
        Vector2D _collisionSize;

        public Body Body
        {
            get { return _body; }
        }

        public Vector2D Position
        {
            get
            {
                var position = _body.Position;
                return new Vector2D(position.X, position.Y);
            }

            set
            {
                _body.Position = new Microsoft.Xna.Framework.Vector2(value.X, value.Y);
                TransformNode2Body();
            }
        }

        public Vector2D CollisionSize
        {
            get { return _collisionSize; }
        }

        public Vector2D Size
        {
            get { return _size; }
        }
        
        public void Create(Node node, Physics physics, BodyType type, bool sensor, ICollidable collidable)
        {
            _node = node;
            _physics = physics;

            // A missing "body" or "collision" child falls back to the node itself, so when both
            // are missing the offset is zero.
            var body = node.FindById("body");
            if(body == null)
            {
                body = node;
            }

            var collision = node.FindById("collision");
            if(collision == null)
            {
                collision = node;
            }

            _collisionOffset = collision.TransformModel.Position - body.TransformModel.Position;

            var bodySize = body.BoundingRect.Size;
            // Size stays in scene units, while the collision size is scaled into physics units by
            // InvScale.
            _size = new Vector2D((float)bodySize.Width, (float)bodySize.Height);

            var collisionRect = collision.BoundingRect;
            _collisionSize = new Vector2D(collisionRect.Width * Physics.InvScale, collisionRect.Height * Physics.InvScale);

            _body = CreatePhysics(_collisionSize, type, sensor);

            // Physics casts this user data to ICollidable in its contact callbacks.
            _body.SetUserData(collidable);
        }

        public void Destroy()
        {
            _physics.DestroyBody(_body);
        }

        public void TransformNode2Body()
        {
            var position = _body.Position;
            // Converts back to scene units and removes the offset: a body at (1.5, 2) with offset
            // (10, 5) puts the node at (140, 195).
            _node.TransformModel.Position = new Vector2D(position.X * Physics.Scale, position.Y * Physics.Scale) - _collisionOffset;
        }

        Body CreatePhysics(Vector2D size, BodyType bodyType, bool sensor)
        {
            // Rotation is fixed and sleeping is off. The bullet flag asks Box2D for continuous
            // collision, so fast bodies don't pass through others between steps.
            var bodyDef = new BodyDef
                {
                    type = bodyType,
                    allowSleep = false,
                    fixedRotation = true, 
                    bullet = true
                };
            var body = _physics.CreateBody(bodyDef);

            // Zero friction and full restitution, so contacts neither slow sliding nor absorb
            // bounce. Sensor fixtures report contacts with no physical response.
            var fixture = new FixtureDef
                {
                    shape = _physics.CreateBox(size),
                    density = 1.0f,
                    friction = 0.0f,
                    restitution = 1f,
                    isSensor = sensor,
                };

            body.CreateFixture(fixture);
            body.SetLinearDamping(0);
            body.ResetMassData();
            return body;
        }
    }
}
