/*
 * A booster that adds forward speed to the vehicle for a set distance and destroys the obstacles
 * it touches. ConnectImpl records the vehicle's starting Y and the target distance, scaled by
 * Physics.DistanceScale and the duration multiplier. UpdateImpl runs three phases: it ramps up
 * over AccelerationTime, holds until the vehicle has moved the distance, then ramps down over
 * DeccelerationTime and marks itself finished. On every frame the speed goes to AdditionalSpeed,
 * and the node's bounds kill any live obstacle they overlap in the five obstacle arrays.
 */
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;
using Pulse;
using Pulse.Events;
using System;

namespace BelviRen.Play.Boosters
{
    class NitroBooster : Booster
    {
        enum State
        {
            Accelerating,
            Normal,
            Deccelerating
        }
        /// <summary>
        /// -1 means unset; any positive value replaces the config distance.
        /// </summary>
        private float _quickStartBoosterDistance = -1;

        BoostersConfig.NitroConfig _config;
        ObstaclesManager _obstaclesManager;
        float _start;
        bool _finished;
        State _state;
        float _stateTime;
        float _speed;
        float _distance;
        int _level;

        /// <summary>
        /// Must be set before Apply, since ConnectImpl reads the distance only once.
        /// </summary>
        public float QuickStartBoosterDistance
        {
            get { return _quickStartBoosterDistance; }
            set { _quickStartBoosterDistance = value; }
        }

        public override bool IsFinished
        {
            get { return _finished; }
        }

        public NitroBooster()
            : base(Type.Nitro)
        {
        }

        public NitroBooster(Type type)
            : base(type)
        { 
        }
        
        /// <summary>
        /// The node state sent during deceleration.
        /// </summary>
        public virtual string Nitro2State
        {
            get { return "nitro_2"; }
        }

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
            // e.g. InitialDistance 100, IncreaseDistanceByLevel 20 and level 3 give 140, which is
            // then multiplied by DistanceScale and the duration multiplier.
            _distance = GetBoosterDistance(_config, _level);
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
            else
            {
                return config.InitialDistance + config.IncreaseDistanceByLevel * (level - 1);
            }
        }

        protected override void DisconnectImpl()
        {
            // Zeroing AdditionalSpeed ends the extra speed whenever the booster is destroyed,
            // including mid-phase.
            _vehicle.AdditionalSpeed = 0;
            base.DisconnectImpl();
        }

        void SwithToState(State state)
        {
            _state = state;
            _stateTime = 0;
        }

        protected override void UpdateImpl(GameTime time)
        {
            var currentPos = _vehicle.AnchorPosition;
            float maxAdditionalSpeed = _config.Speed * Physics.DistanceScale;
            _stateTime += (float)time.ElapsedTime.TotalSeconds;

            switch(_state)
            {
                case State.Accelerating:
                    // Linear ramp, e.g. with AccelerationTime 0.5, after 0.25 s the speed is half
                    // the maximum.
                    var value = MathHelper.Clamp(_stateTime / _config.AccelerationTime, 0, 1);
                    _speed = value * maxAdditionalSpeed;
                    // Once the time is passed, the speed is pinned at the maximum so clamping
                    // rounding can't leave it short.
                    if (_stateTime > _config.AccelerationTime)
                    {
                        _speed = maxAdditionalSpeed;
                        SwithToState(State.Normal);
                    }
                    break;
                case State.Normal:
                    // Abs counts travel in either Y direction from the start point.
                    if (System.Math.Abs(_start - currentPos.Y) > _distance)
                    {
                        SwithToState(State.Deccelerating);
                    }
                    break;
                case State.Deccelerating:
                    // This event is sent on every frame of the phase, not once.
                    _node.StateMachine.SendEvent(new ParamEvent<string>(Nitro2State));
                    var value1 = MathHelper.Clamp(_stateTime / _config.DeccelerationTime, 0, 1);
                    // The mirror of the ramp-up: after half of DeccelerationTime, half the maximum
                    // speed remains.
                    _speed = (1 - value1) * maxAdditionalSpeed;
                    if (_stateTime > _config.DeccelerationTime)
                    {
                        // The last computed speed stays applied until DisconnectImpl zeroes it.
                        _finished = true;
                    }
                    break;
            }

            _vehicle.AdditionalSpeed = _speed;

            // make kill
            float rectX = _node.BoundingRect.X - _node.BoundingRect.Width * 0.5f + _node.TransformModel.WorldPosition.X;
            float rectY = _node.BoundingRect.Y + _node.TransformModel.WorldPosition.Y;
            RectangleF rect = new RectangleF(rectX * 0.01f, rectY * 0.01f, _node.BoundingRect.Width * 0.01f, _node.BoundingRect.Height * 0.01f);

            Kill(rect, _obstaclesManager.Obstacles1);
            Kill(rect, _obstaclesManager.Obstacles2);
            Kill(rect, _obstaclesManager.Vehicles);
            Kill(rect, _obstaclesManager.Missiles);
            Kill(rect, _obstaclesManager.SingleMissiles);
        }

        void Kill(RectangleF rect, IObstacle[] obstacles)
        {
            for (int i = 0; i < obstacles.Length; ++i)
            {
                IObstacle obstacle = obstacles[i];
                // Null slots and dead obstacles are skipped.
                if (obstacle != null && obstacle.IsAlive)
                {
                    var obstacleRect = new RectangleF(obstacle.Position.X, obstacle.Position.Y, obstacle.CollisionSize.X, obstacle.CollisionSize.Y);
                    if (RectangleF.Intersecting(ref rect, ref obstacleRect))
                    {
                        obstacle.Kill(true);
                    }
                }
            }
        }

        /// <summary>
        /// A nitro can't be extended, so Prolong does nothing.
        /// </summary>
        public override void Prolong() { }
    }
}
