/*
 * A missile obstacle that warns before it fires down a background line. Spawn picks the line and
 * the frustum and enters Warmap with the state time set to minus the delay. Update then adds
 * elapsed time, and UpdateState moves from Warmap to YellowWarning to RedWarning to Missile as
 * each duration runs out, playing beeps spread across each warning. Entering Missile creates a
 * kinematic body whose velocity is reset every frame. The warning node follows the top of the
 * camera until firing, and after that it follows the missile's tail. Touching the player sets a
 * flag, and the explosion happens at the start of the next Update. Create must precede Spawn, and
 * Spawn must precede Update.
 */
using Microsoft.Xna.Framework;
using MetroLog;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using Pulse.Scene.Model;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    class Missile: IObstacle, ICollidable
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

        private enum State
        {
            Warmap,
            YellowWarning,
            RedWarning,
            Missile
        }

        private Physics _physics;
        private Background.Line _line;
        private PlayerVehicle _playerVehicle;
        private bool _explode;
        private ExplosionManager _explosionManager;
        private RectangleF _frustum;
        private MissleSoundProcessor _missleSoundProcessor;
        

        public Vector2D Position 
        {
            get
            { 
                // Once fired, Position reports the missile body's position; before that it reports
                // the warning position. The setter only ever changes the warning position.
                if (_state == State.Missile) 
                {
					return _missilePosition;				
				}
				return _position;
			
			}
			set
			{
				_position = value;
			}
		}
        public Vector2D Size { get { return _size; } }
        public Vector2D CollisionSize { get { return _body.CollisionSize; } }
        /// <summary>
        /// The body exists only from the Missile state until Kill or Destroy, so IsAlive is false
        /// throughout the warnings.
        /// </summary>
        public bool IsAlive { get { return _body != null; } }

        public void Create( EnemiesConfig.MissileConfig config, NodesFactory nodesFactory, Physics physics, PlayerVehicle playerVehicle, Camera camera, ExplosionManager explosionManager)
        {
            _config = config;
            _nodesFactory = nodesFactory;
            _physics = physics;
            _playerVehicle = playerVehicle;
            _camera = camera;
            _explosionManager = explosionManager;
            _warningNode = nodesFactory.CreateMissileWarningNode();
        }

        public void Spawn(Background.Line line, RectangleF frustum, float delay)
        {
            _line = line;
            _frustum = frustum;
            SwithToState(State.Warmap);
            // SwithToState has just zeroed the state time, so subtracting the delay makes it
            // negative, and Warmap waits until it climbs back to zero. A delay of 2 s gives -2, so
            // the yellow warning starts 2 s later.
            _stateTime -= delay;
        }

        public void Update(GameTime time)
        {
            // The explosion requested in OnCollide is carried out here, using Kill's default prize
            // value.
            if (_explode)
            {
                Kill();
                _explode = false;
            }

            var cameraFrustum = _camera.Frustum;
            if (_body != null)
            {
                // Every frame the velocity is set along Y only, at Speed times DistanceScale, so
                // the missile flies straight at constant speed.
                _body.Body.SetLinearVelocity(new Microsoft.Xna.Framework.Vector2(0.0f, _config.Speed * Physics.DistanceScale));
                _missilePosition = _body.Position;
                _body.TransformNode2Body();
                _missile.Update(time);
            }

            // The state machine and the sound processor advance only while the warning node
            // exists; Kill and Destroy remove it.
            if (_warningNode != null)
            {
                _stateTime += (float)time.ElapsedTime.TotalSeconds;
                UpdateState();

                // The warning is pinned to the camera's top edge: frustum Y is scaled by 0.01,
                // then by 100 again for the node. Once the missile is flying, the warning instead
                // follows the missile's Y plus its collision height.
                _position.Y = cameraFrustum.Y * 0.01f;
                var p = new Vector2D(_position.X * 100f, _position.Y * 100f);
                if (_body != null)
                {
                    p.Y =  (_missilePosition.Y + _body.CollisionSize.Y) * 100f;
                }
                _warningNode.TransformModel.Position = p;
                _warningNode.Update(time);
            }
        }


        public void Draw(GameTime time, Batcher batcher)
        {
            // Nothing is drawn during Warmap, so a delayed missile stays hidden until its yellow
            // warning.
            if (_state != State.Warmap)
            {
                if (_warningNode != null)
                    _warningNode.Draw(time, batcher);
                if (_missile != null)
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
        /// A missile that has not yet fired has no node, so there is no explosion and only the
        /// warning is released; prize is not read.
        /// </summary>
        public void Kill(bool prize = true)
        {
            if (_missile != null)
            {
                _explosionManager.Explode(_missile, Explosion.Size.Small);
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
            if (_body != null)
            {
                _body.Destroy();
                _body = null;
                // The missile node is freed together with the body, because both are created
                // together on entering the Missile state.
                _nodesFactory.DestroyMissileNode(_missile);
                _missile = null;
            }
        }

        private void SwithToState(State state)
        {
            switch (state)
            {
                case State.YellowWarning:
                    _warningNode.StateMachine.SendEvent(new ParamEvent<string>("warning_yellow"));
                    // The warning is sized from its bounds and centered on the line: (line
                    // position + (line width - warning width) / 2) * 0.01. A line at 300 that is
                    // 200 wide, with a warning 100 wide, gives X = 3.5.
                    _size = new Vector2D(_warningNode.BoundingRect.Size.Width, _warningNode.BoundingRect.Size.Height);
                    _position = new Vector2D((_line.Position + (_line.Width - _warningNode.BoundingRect.Size.Width) * 0.5f) * 0.01f, _frustum.Y);
                    // The yellow warning gets 2 beeps across its duration, and the red warning
                    // gets 4.
                    _missleSoundProcessor = new MissleSoundProcessor(_config.YellowWarningDuration, 2);
                    break;
                case State.RedWarning:
                    _warningNode.StateMachine.SendEvent(new ParamEvent<string>("warnong_red"));
                    _missleSoundProcessor = new MissleSoundProcessor(_config.RedWarningDuration, 4);
                    break;
                case State.Missile:
                    _warningNode.StateMachine.SendEvent(new ParamEvent<string>("line"));
                    _missile = _nodesFactory.CreateMissileNode();
                    _body = new PhysicsNode();
                    _body.Create(_missile, _physics, Box2D.XNA.BodyType.Kinematic, true, this);
					// The missile is centered on the line, and its Y is chosen so that Y plus its
					// collision height equals the warning's Y.
					_missilePosition = new Vector2D((_line.Position + (_line.Width - _body.Size.X) * 0.5f) * 0.01f, _position.Y - _body.CollisionSize.Y);
					_body.Position = _missilePosition;
                    GameSounds.PlayMissileShot();
                    break;
            }
            // Each switch resets the state time to zero, so each warning duration is measured from
            // the start of its own state.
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
                    if (_stateTime >= _config.YellowWarningDuration)
                    {
                        SwithToState(State.RedWarning);
                    }
                    // Process runs after a possible switch. On the frame that moves from yellow to
                    // red, the new red processor sees time 0 and plays its first beep at once.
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

        public void OnCollide(ICollidable other, Vector2D normal)
        {
            var playerVehicle = other as PlayerVehicle;
            if (playerVehicle != null)
            {
                _explode = true;
            }
        }

        /// <summary>
        /// The processor splits a warning duration into equal steps that start at 0; 2 s with 4
        /// beeps gives marks at 0, 0.5, 1 and 1.5.
        /// </summary>
        private class MissleSoundProcessor
        {
            private int _currentInterval;
            private readonly float[] _soundIntervals;
            
            public MissleSoundProcessor(float warningDuration, int times)
            {
                _currentInterval = 0;
                _soundIntervals = new float[times];
                var step = warningDuration / times;
                var interval = 0.0f;
                for (int i = 0; i < times; ++ i)
                {
                    _soundIntervals[i] = interval;
                    interval += step;
                }
            }

            public void Process(float stateTime)
            {
                // At most one beep plays per call, so if a frame jumps past two marks, the second
                // beep plays on the next frame, provided the state has not already changed.
                if (_currentInterval < _soundIntervals.Length && stateTime >= _soundIntervals[_currentInterval])
                {
                    GameSounds.PlayMissileWarning();
                    _currentInterval++;
                }
            }
        }

        
    }
}
