/*
 * A tank that enters in a spawning state and then alternates between shooting from one background
 * line and driving sideways to another. UpdateState runs only while the tank is alive and advances
 * the state before UpdateWeapon. Shoot switches to Moving, which picks a new line, and reaching
 * that line switches back to Shooting. Bullets have no effect while the tank is spawning.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using Pulse.Events;
using BelviRen.Utils;

namespace BelviRen.Play.Obstacles
{
    class TankEnemyVehicle : ShootingEnemyVehicle
    {
        enum State
        {
            Spawning,
            Moving,
            Shooting,
        }

        /// <summary>
        /// Computed once when the type initializes, so Physics.DistanceScale must already hold its
        /// value before any tank is used.
        /// </summary>
        static readonly float MoveSpeed = 4 * Physics.DistanceScale;

        BulletManager _bulletManager;
        Camera _camera;
        Background _background;

        State _state;
        int _line;
        float _targetPosition;


        protected override bool CanShoot
        {
            // Only the Shooting state lets the countdown run, so while spawning or moving the
            // weapon still turns but never fires.
            get { return _state == State.Shooting; }
        }

        protected override Node CreateNodeImpl(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreateSpecialEnemyNode();
            node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("car{0}", RandomGenerator.Next(0, 5))));
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroySpecialEnemyNode(node);
        }

        public void Create(Common.Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle, BulletManager bulletManager, Camera camera, Background background, int line)
        {
            _bulletManager = bulletManager;
            _camera = camera;
            _background = background;
            _line = line;

            _state = State.Spawning;

            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams, playerVehicle);
        }
        
        protected override void Shoot(Vector2D position, float angle)
        {
            var bullet = _bulletManager.CreateBullet(EnemyBullet.Type.Tank, BulletDamage);
            bullet.Shoot(position, angle, -10, -_playerVehicle.TotalSpeed);
            _bulletManager.AddBullet(bullet);

            // Switching here gives one shot per stop. The tank then drives to another line, and
            // the next shot waits a full delay after it arrives.
            SwithToState(State.Moving);
        }

        public override void Update(GameTime time)
        {
            if (IsAlive)
            {
                UpdateState(_state, time);
            }

            base.Update(time);
        }

        void UpdateState(State state, GameTime time)
        {
            // Once spawned, the tank keeps pace with the player's total speed; while spawning, its
            // speed is left unchanged.
            if (state != State.Spawning)
            {
                SetSpeed(_playerVehicle.TotalSpeed);
            }

            switch (state)
            {
                case State.Spawning:
                    {
                        // Shooting begins once the tank's Y, less a tenth of its collision height,
                        // exceeds the camera frustum's Y converted to physics units.
                        var startShootingPosition = Position.Y - 0.1f * CollisionSize.Y;
                        if (startShootingPosition > _camera.Frustum.Y * Physics.InvScale)
                        {
                            SwithToState(State.Shooting);
                        }
                    }
                    break;

                case State.Moving:
                    {
                        var x = _body.Position.X;
                        
                        // Heads toward _targetPosition at MoveSpeed. With MoveSpeed 4 and 0.05 s,
                        // x goes from 2.0 to 2.2 toward 2.5. If x already equals the target, the
                        // negative branch clamps it straight back and switches to Shooting.
                        var speed = x < _targetPosition ? MoveSpeed : -MoveSpeed;
                        x += speed * (float)time.ElapsedTime.TotalSeconds;

                        if (speed > 0)
                        {
                            if (x > _targetPosition)
                            {
                                x = _targetPosition;
                                SwithToState(State.Shooting);
                            }
                        }
                        else
                        {
                            if (x < _targetPosition)
                            {
                                x = _targetPosition;
                                SwithToState(State.Shooting);
                            }
                        }

                        _body.Position = new Vector2D(x, _body.Position.Y);
                    }
                    break;

                case State.Shooting:
                    {
                    }
                    break;
            }

            UpdateWeapon(time);
        }

        void SwithToState(State state)
        {
            _state = state;
            switch (state)
            {
                case State.Moving:
                    {
                        int line;
                        // Draws again until the line differs from the current one, so
                        // Background.LinesCount must be at least two for the loop to end.
                        do
                        {
                            line = RandomGenerator.Next(0, Background.LinesCount);
                        }
                        while (line == _line);
                        _line = line;

                        var background = _background.GetLine(line);
                        // Centers the tank on the line in scene units, then converts to physics
                        // units. A line at 200 with width 150 and a tank 50 wide gives 250, a
                        // target X of 2.5.
                        var position = background.Position + (background.Width - Size.X) * 0.5f;
                        _targetPosition = position * Physics.InvScale;
                    }
                    break;
            }
        }

        public override void OnBulletCollide(Bullet bullet)
        {
            // Bullets have no effect until spawning ends.
            if (_state != State.Spawning)
            {
                base.OnBulletCollide(bullet);
            }
        }

        public TankEnemyVehicle():
            base(Type.Tank)
        {
        }
    }
}
