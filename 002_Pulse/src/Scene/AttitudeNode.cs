/*
 * Moves a node around as if by tilting the device, with friction and elastic bounces off a
 * rectangle. Each Update turns the device attitude into acceleration, integrates speed and
 * position over the elapsed time, then clamps the position to Edge. The four physics values are
 * registered in a property map so they can be set by name.
 */
using System;
using Pulse.Components;
using Pulse.Sensors;

namespace Pulse.Scene
{
	public class AttitudeNode : BaseNode
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        private readonly DeviceMotion _deviceMotion;

        public Vector2D Acceleration;
        public Vector2D Friction;
        /// <summary>
        /// Factor applied to the speed after each bounce; 1 keeps its magnitude and 0 stops it.
        /// </summary>
        public float Elasticity;

        public RectangleF Edge;

        /// <summary>
        /// Speed carried between frames; reset to zero on each initialize.
        /// </summary>
        private Vector2D _speed;

        public AttitudeNode(Game game) : base(game)
        {
            _deviceMotion = game.Platform.DeviceMotion;
        }

        public override Pulse.Components.PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static Pulse.Components.PropertyMap RegisterProperties(Pulse.Components.PropertyMap map)
        {
            map.Register<AttitudeNode, Vector2D>(
                "Acceleration", (o, v) => o.Acceleration = v, (o) => o.Acceleration, Vector2D.Zero);

            map.Register<AttitudeNode, Vector2D>(
                "Friction", (o, v) => o.Friction = v, (o) => o.Friction, Vector2D.Zero);

            map.Register<AttitudeNode, float>(
                "Elasticity", (o, v) => o.Elasticity = v, (o) => o.Elasticity, 0);

            map.Register<AttitudeNode, RectangleF>(
                "Edge", (o, v) => o.Edge = v, (o) => o.Edge, RectangleF.Empty);

            return BaseNode.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            _speed = Vector2D.Zero;
            base.OnInitialize();
        }

        public override void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
        {
            float timeStep = (float)time.ElapsedTime.TotalSeconds;

            Vector3D refl = _deviceMotion.OrientedAttitude;
            // Acceleration is the sine of each tilt angle times the configured maximum: a tilt of
            // π/6 with Acceleration.X 200 gives 100 units per second squared.
            Vector2D acc = new Vector2D(
                MathHelper.Sin(refl.X) * Acceleration.X,
                MathHelper.Sin(refl.Y) * Acceleration.Y
            );

            Vector2D.Multiply(ref acc, timeStep, out acc);
            Vector2D.Add(ref _speed, ref acc, out _speed);

            // Friction is the fraction of speed kept per second, independent of frame rate. With
            // Friction.X 0.5 and a 0.5 s step the speed is scaled by about 0.707, so one second
            // halves it. The default 0 stops the node on any step longer than zero.
            _speed.X *= (float)Math.Pow(Friction.X, timeStep);
            _speed.Y *= (float)Math.Pow(Friction.Y, timeStep);

            Vector2D res = Vector2D.Multiply(_speed, timeStep);
            // The new position starts from the node's own TransformModel, not from the
            // transformModel argument.
            Vector2D.Add(ref res, ref TransformModel.position, out res);

            if (res.X < Edge.X)
            {
                res.X = Edge.X;
                _speed.X = -_speed.X;
                // The axis speed is reversed, and then the whole speed vector, both axes, is
                // scaled by Elasticity.
                Vector2D.Multiply(ref _speed, Elasticity, out _speed);
            }

            if (res.Y < Edge.Y)
            {
                res.Y = Edge.Y;
                _speed.Y = -_speed.Y;
                Vector2D.Multiply(ref _speed, Elasticity, out _speed);
            }

            if (res.X > Edge.X + Edge.Width)
            {
                res.X = Edge.X + Edge.Width;
                _speed.X = -_speed.X;
                Vector2D.Multiply(ref _speed, Elasticity, out _speed);
            }

            if (res.Y > Edge.Y + Edge.Height)
            {
                res.Y = Edge.Y + Edge.Height;
                _speed.Y = -_speed.Y;
                Vector2D.Multiply(ref _speed, Elasticity, out _speed);
            }

            TransformModel.Position = res;

            base.Update(time, transformModel, customModels);
        }
    }
}
