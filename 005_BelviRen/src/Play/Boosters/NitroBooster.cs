/*
 * Drives a nitro power-up that adds speed to the attached vehicle and destroys obstacles it
 * touches. Create must run first: it stores the config, level and obstacle manager, then builds
 * the node. ConnectImpl records the starting Y and the distance to cover. Each UpdateImpl then
 * advances a three-state machine: it ramps the extra speed up, holds it until that distance is
 * covered, then ramps it down and raises IsFinished. The speed is written to the vehicle's
 * AdditionalSpeed every update and reset to zero on disconnect. Each update also kills every live
 * obstacle in five obstacle arrays that overlaps the booster node's rectangle.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Boosters
{
    class NitroBooster : Booster
    {
        private enum State
        {
            Accelerating,
            Normal,
            Deccelerating
        }

        private BoostersConfig.NitroConfig _config;
        private ObstaclesManager _obstaclesManager;

        /// <summary>
        /// Vehicle anchor Y at connect time; travel in the Normal state is measured from this
        /// value.
        /// </summary>
        private float _start;
        private bool _finished;

        private State _state;
        /// <summary>
        /// Seconds spent in the current state; SwithToState resets it to zero.
        /// </summary>
        private float _stateTime;

        private float _speed;
        private float _distance;
        private int _level;

        /// <summary>
        /// Negative by default; any positive value replaces the config-and-level distance in
        /// GetBoosterDistance.
        /// </summary>
        private float _quickStartBoosterDistance = -1;

        public NitroBooster()
            : base(Type.Nitro)
        {
        }
        public NitroBooster(Type type) : base(type)
        {
        }

        public float QuickStartBoosterDistance
        {
            get { return _quickStartBoosterDistance; }
            set { _quickStartBoosterDistance = value; }
        }

        public override bool IsFinished
        {
            get { return _finished; }
        }

        /// <summary>
        /// Event name sent to the node's state machine while decelerating; subclasses may override
        /// it.
        /// </summary>
        public virtual string Nitro2State
        {
            get { return "nitro_2"; }
        }

        /// <summary>
        /// ConnectImpl and UpdateImpl read _config, _level and _obstaclesManager, so this must be
        /// called before the booster connects.
        /// </summary>
        public void Create(BoostersConfig.NitroConfig config, int level, NodesFactory nodesFactory, ObstaclesManager obstaclesManager)
        {
            _config = config;
            _level = level;
            _obstaclesManager = obstaclesManager;
            Create(nodesFactory);
        }

        protected override void ConnectImpl()
        {
            base.ConnectImpl();
            GameSounds.PlayNitro();

            _start = _vehicle.AnchorPosition.Y;
            _distance = GetBoosterDistance(_config, _level);
            // The distance is scaled by Physics.DistanceScale, as the speed is, and then stretched
            // by _durationMultiplier. The Normal state compares it with the vehicle's change in
            // anchor Y.
            _distance *= Physics.DistanceScale;
            _distance *= _durationMultiplier;

            SwithToState(State.Accelerating);
        }

        protected virtual float GetBoosterDistance(BoostersConfig.NitroConfig config, int level)
        {
            if (_quickStartBoosterDistance > 0)
            {
                return _quickStartBoosterDistance;
            }
            // Level 1 gets InitialDistance alone. For example, InitialDistance 100 and
            // IncreaseDistanceByLevel 20 at level 3 give 100 + 20*2 = 140.
            return config.InitialDistance + config.IncreaseDistanceByLevel*(level - 1);
        }

        protected override void DisconnectImpl()
        {
            // Clears the extra speed so the vehicle does not keep nitro speed once the booster is
            // removed.
            _vehicle.AdditionalSpeed = 0;
            base.DisconnectImpl();
        }

        private void SwithToState(State state)
        {
            _state = state;
            _stateTime = 0;
        }

        protected override void UpdateImpl(GameTime time)
        {
            Vector2D position = _vehicle.AnchorPosition;
            float nitroSpeed = _config.Speed * Physics.DistanceScale;

            _stateTime += (float) time.ElapsedTime.TotalSeconds;

            switch (_state)
            {
                case State.Accelerating:
                    // Linear ramp. With AccelerationTime 0.5, at 0.25 s d is 0.5 and the speed is
                    // half of nitroSpeed; the clamp keeps d between 0 and 1.
                    float d = MathHelper.Clamp(_stateTime/_config.AccelerationTime, 0, 1);
                    _speed = d*nitroSpeed;
                    // Once past AccelerationTime, the speed is pinned to full and the state clock
                    // restarts for Normal.
                    if (_stateTime > _config.AccelerationTime)
                    {
                        _speed = nitroSpeed;
                        SwithToState(State.Normal);
                    }
                    break;
                case State.Normal:
                    // The absolute difference counts travel in either Y direction.
                    if (Math.Abs(_start - position.Y) > _distance)
                    {
                        SwithToState(State.Deccelerating);
                    }
                    break;
                case State.Deccelerating:
                    // This event is sent on every decelerating frame, not just once.
                    _node.StateMachine.SendEvent(new ParamEvent<string>(Nitro2State));
                    float e = MathHelper.Clamp(_stateTime/_config.DeccelerationTime, 0, 1);
                    // Mirrors the acceleration ramp: the speed falls from nitroSpeed to zero over
                    // DeccelerationTime.
                    _speed = (1 - e)*nitroSpeed;
                    if (_stateTime > _config.DeccelerationTime)
                    {
                        // The speed is already 0 here because e is clamped to 1. The state stays
                        // Deccelerating and IsFinished reports true from now on.
                        _finished = true;
                    }
                    break;
            }

            _vehicle.AdditionalSpeed = _speed;

            {
                // Builds the booster rectangle in pixels. X is offset by half the width, so
                // BoundingRect.X acts as a horizontal centre, while Y is used as the top edge. The
                // 0.01 factor brings it into the units of obstacle positions, matching the *100
                // used by Camera.
                float left = _node.BoundingRect.X - _node.BoundingRect.Width*0.5f + _node.TransformModel.WorldPosition.X;
                float top = _node.BoundingRect.Y + _node.TransformModel.WorldPosition.Y;
                RectangleF rect = new RectangleF(left*0.01f, top*0.01f, _node.BoundingRect.Width*0.01f, _node.BoundingRect.Height*0.01f);

                Kill(rect, _obstaclesManager.Obstacles1);
                Kill(rect, _obstaclesManager.Obstacles2);
                Kill(rect, _obstaclesManager.Vehicles);
                Kill(rect, _obstaclesManager.Missiles);
                Kill(rect, _obstaclesManager.SingleMissiles);
            }
        }

        /// <summary>
        /// Skips null slots and dead obstacles. The obstacle box starts at Position and spans
        /// CollisionSize, and any overlap with rect kills the obstacle.
        /// </summary>
        private void Kill(RectangleF rect, IObstacle[] obstacles)
        {
            for (int i = 0; i < obstacles.Length; ++i)
            {
                IObstacle obstacle = obstacles[i];

                if (obstacle == null || !obstacle.IsAlive)
                {
                    continue;
                }

                RectangleF intersection = new RectangleF(obstacle.Position.X, obstacle.Position.Y, obstacle.CollisionSize.X, obstacle.CollisionSize.Y);

                if (RectangleF.Intersecting(ref rect, ref intersection))
                {
                    obstacle.Kill(true);
                }
            }
        }
        /// <summary>
        /// Empty, so picking up nitro again does not extend a running nitro.
        /// </summary>
        public override void Prolong()
        {

        }
    }
}
