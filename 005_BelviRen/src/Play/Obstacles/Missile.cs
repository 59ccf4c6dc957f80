/*
 * Obstacle that first warns on a road line and then fires a missile down it. Spawn picks the line
 * and a delay, and Update advances a timed state machine: a silent wait, a yellow warning, a red
 * warning with more frequent beeps, then a missile with a kinematic body moving at a fixed speed.
 * The warning node exists from Create, but the missile node and body are made only on entering the
 * missile state, so IsAlive is false until then. Touching the player flags an explosion, which
 * Update carries out by releasing both nodes and the body.
 */
using System;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    class Missile : IObstacle, ICollidable
    {
        private Node _warningNode;
        private Node _missile;
        private NodesFactory _nodesFactory;

        private Camera _camera;
       
        private PhysicsNode _body;
        private Vector2D _position;
        private Vector2D _missilePosition;
        private Vector2D _size;
        private float _stateTime;

        private EnemiesConfig.MissileConfig _config;
        private State _state;

        private Physics _physics;
        private Background.Line _line;

        #region Interface

        public IObstacle[] Pattern { get; set; }
        public bool Avoided { get; set; }

        public Vector2D Position
        {
            // Reports the missile once it flies, otherwise the warning's position.
            get { return _state == State.Missile ? _missilePosition : _position; }
            set { _position = value; }
        }

        public Vector2D Size
        {
            get { return _size; }
        }

        public Vector2D CollisionSize
        {
            get { return _body.CollisionSize; }
        }

        public bool IsAlive
        {
            get { return _body != null; }
        }

        #endregion

        public void Create(EnemiesConfig.MissileConfig config, NodesFactory nodesFactory, Physics physics, PlayerVehicle playerVehicle, Camera camera, ExplosionManager explosionManager)
        {
            _config = config;
            _nodesFactory = nodesFactory;
            _physics = physics;
            _playerVehicle = playerVehicle;
            _camera = camera;
            _explosionManager = explosionManager;
            _warningNode = nodesFactory.CreateMissileWarningNode();
        }
        private PlayerVehicle _playerVehicle;
        private bool _explode;

        private enum State
        {
            /// <summary>
            /// Waiting state before any warning. Draw shows nothing while in it.
            /// </summary>
            Warmap,
            YellowWarning,
            RedWarning,
            Missile,
        }

        private ExplosionManager _explosionManager;

        public void Spawn(Background.Line line, RectangleF frustum, float delay)
        {
            _line = line;
            _frustum = frustum;
            SwithToState(State.Warmap);
            // SwithToState resets the time to zero, so subtracting the delay afterwards makes the
            // wait last that many seconds. With a delay of 1.5, the yellow warning starts when the
            // time climbs from −1.5 to 0.
            _stateTime -= delay;
        }

        private RectangleF _frustum;

        public void Update(GameTime time)
        {
            if (_explode)
            {
                // Deferred from OnCollide to the next frame, so the body is not released inside
                // the collision callback.
                Kill();
                _explode = false;
            }
            var frustum = _camera.Frustum;
            if (_body != null)
            {
                // The velocity is reapplied every frame, and a kinematic body keeps it regardless
                // of contacts.
                _body.Body.SetLinearVelocity(new Microsoft.Xna.Framework.Vector2(0, _config.Speed * Physics.DistanceScale));
                _missilePosition = _body.Position;
                _body.TransformNode2Body();
                _missile.Update(time);
            }

            if (_warningNode != null)
            {
                _stateTime += (float)time.ElapsedTime.TotalSeconds;
                UpdateState();

                // The warning follows the camera's top edge, converted from node units to body
                // units.
                _position.Y = frustum.Y*0.01f;
                var pos = new Vector2D(_position.X * 100, _position.Y * 100);
                if (_body != null)
                {
                    // Once the missile flies, the warning sits at the missile's +Y edge instead,
                    // scaled by 100 back into node units.
                    pos.Y = (_missilePosition.Y + _body.CollisionSize.Y) * 100;
                }
                _warningNode.TransformModel.Position = pos;
                _warningNode.Update(time);
            }
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            if (_state == State.Warmap)
            {
                return;
            }

            if (_warningNode != null)
            {
                _warningNode.Draw(time, batcher);
            }
            if (_missile != null)
            {
                _missile.Draw(time, batcher);
            }
        }

        public void Destroy()
        {
            DestroyMissile();
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Plays warning beeps at even steps across a warning state, at most one per Process call.
        /// </summary>
        class MissleSoundProcessor
        {
            private int _currentInterval = 0;
            private readonly float[] _soundIntervals;


            public MissleSoundProcessor(float warningDuration, int times )
            {
                _soundIntervals = new float[times];
                // For a 2 second warning with 2 beeps the times are 0 and 1 second. With 4 beeps
                // over 1 second they are 0, 0.25, 0.5 and 0.75.
                var step = warningDuration/times;
                var accum = 0f;
                for (int i = 0; i < times; ++i)
                {
                    _soundIntervals[i] = accum;
                    accum += step;
                }
            }

            public void Process(float stateTime)
            {
                if (_currentInterval < _soundIntervals.Length)
                {
                    // Plays one beep per call. If a frame skips past several times, the rest play
                    // on later calls.
                    if (stateTime >= _soundIntervals[_currentInterval])
                    {
                        GameSounds.PlayMissileWarning();
                        _currentInterval++;
                    }
                }
            }
        }

        MissleSoundProcessor _missleSoundProcessor;

        public void Kill(bool prize = true)
        {
            if (_missile != null)
            {
                _explosionManager.Explode(_missile, Explosion.Size.Small, 0f, EnemyVehicle.Type.Empty); 
            }
            DestroyMissile();
        }

        private void DestroyMissile()
        {
            if (_warningNode != null)
            {
                _nodesFactory.DestroyMissileWarningNode(_warningNode);
                _warningNode = null;
            }
            // The missile node is released only together with the body, since the Missile state
            // creates both. A missile that never fired therefore loses only its warning node.
            if (_body != null)
            {
                _body.Destroy();
                _body = null;
                _nodesFactory.DestroyMissileNode(_missile);
                _missile = null;
            }
        }

        private void SwithToState(State state)
        {
            switch (state)
            {
                case State.Warmap:
                    break;
                case State.YellowWarning:
                {
                    _warningNode.StateMachine.SendEvent(new ParamEvent<string>("warning_yellow"));
                    // Fixes the warning's size and position for the rest of its life: centred on
                    // the line and placed at the frustum top. Line values are in node units, so
                    // 0.01 converts them.
                    _size = new Vector2D(_warningNode.BoundingRect.Size.Width, _warningNode.BoundingRect.Size.Height);
                    var globalOffset = _frustum.Y;
                    _position = new Vector2D((_line.Position + (_line.Width - _warningNode.BoundingRect.Size.Width) * 0.5f) * 0.01f, globalOffset);

                    _missleSoundProcessor = new MissleSoundProcessor(_config.YellowWarningDuration, 2);
                }
                    break;
                case State.RedWarning:
                    _warningNode.StateMachine.SendEvent(new ParamEvent<string>("warnong_red"));
                    _missleSoundProcessor = new MissleSoundProcessor(_config.RedWarningDuration, 4);
                    break;
                case State.Missile:
                    _warningNode.StateMachine.SendEvent(new ParamEvent<string>("line"));
                    _missile = _nodesFactory.CreateMissileNode();
                    _body = new PhysicsNode();
                    _body.Create(_missile, _physics, BodyType.Kinematic, true, this);
                    // Centred on the line like the warning and set one collision height before the
                    // warning's Y, so its +Y edge starts at the top of the view.
                    _missilePosition = new Vector2D((_line.Position + (_line.Width - _body.Size.X)*0.5f)*0.01f,
                        _position.Y - _body.CollisionSize.Y);

                    _body.Position = _missilePosition;
                    GameSounds.PlayMissileShot();
                    break;
            }

            // Every switch restarts the timer, so each configured duration is measured from the
            // start of its own state.
            _stateTime = 0;
            _state = state;
        }

        private void UpdateState()
        {
            switch (_state)
            {
                case State.Warmap:
                    if (_stateTime >= 0)
                    {
                        SwithToState(State.YellowWarning);
                    }
                    break;
                case State.YellowWarning:
                    // When the switch happens here, the new red processor runs at once with time
                    // zero, so the first red beep plays in the same frame.
                    if (_stateTime >= _config.YellowWarningDuration)
                    {
                        SwithToState(State.RedWarning);
                    }
                   _missleSoundProcessor.Process(_stateTime);
                    break;
                case State.RedWarning:
                    if (_stateTime >= _config.RedWarningDuration)
                    {
                        SwithToState(State.Missile);
                    }
                    _missleSoundProcessor.Process(_stateTime);
                    break;
            }
        }

        /// <summary>
        /// Only the player triggers the explosion. Other contacts are ignored.
        /// </summary>
        public void OnCollide(ICollidable other, Vector2D normal)
        {
            var playerVehicle = other as PlayerVehicle;
            if (playerVehicle != null)
            {
                _explode = true;
            }
        }
    }
}
