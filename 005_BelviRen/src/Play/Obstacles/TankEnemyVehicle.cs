/*
 * A tank that moves between lanes and fires once from each lane. It starts in Spawning, where it
 * ignores bullets, until it has moved far enough into the camera view. It then switches to
 * Shooting, the only state in which CanShoot is true. Each shot switches it to Moving, which picks
 * a different random lane and slides the body sideways until it reaches that lane's centre, then
 * switches back to Shooting. Outside Spawning it keeps its speed matched to the player's. The
 * turret is aimed on every frame in every state.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Utils;

namespace BelviRen.Play.Obstacles
{
    internal class TankEnemyVehicle : ShootingEnemyVehicle
    {
        private BulletManager _bulletManager;
        private Camera _camera;
        private Background _background;

        public TankEnemyVehicle()
            : base(Type.Tank)
        {
        }

        private enum State
        {
            Spawning,
            Moving,
            Shooting
        }

        private State _state;
        private int _line;
        private float _targetPosition;
        /// <summary>
        /// Static readonly, so it captures Physics.DistanceScale when this type is first
        /// initialized. Later changes to DistanceScale do not reach it.
        /// </summary>
        private static readonly float MoveSpeed = 4 * Physics.DistanceScale;

        protected override bool CanShoot
        {
            get { return _state == State.Shooting; }
        }

        protected override Node CreateNodeImpl(NodesFactory nodesFactory)
        {
            Node node = nodesFactory.CreateSpecialEnemyNode();
            node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("car{0}", RandomGenerator.Next(0, 5))));
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroySpecialEnemyNode(node);
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig,
            EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle, BulletManager bulletManager,
            Camera camera, Background background, int line)
        {
            _bulletManager = bulletManager;
            _camera = camera;
            _background = background;
            _line = line;
            // Each tank starts in Spawning, where CanShoot is false and bullets are ignored.
            _state = State.Spawning;
            Create(profile, nodesFactory, physics, enemiesConfig, enemyParams, playerVehicle);
        }

        protected override void Shoot(Vector2D position, float angle)
        {
            var bullet = _bulletManager.CreateBullet(EnemyBullet.Type.Tank, BulletDamage);
            bullet.Shoot(position, angle, -10, -_playerVehicle.TotalSpeed);
            _bulletManager.AddBullet(bullet);
            // Every shot starts a move to another lane.
            SwithToState(State.Moving);
        }

        public override void Update(GameTime time)
        {
            // A dead tank stops moving and aiming, but the base update still runs.
            if (IsAlive)
                UpdateState(_state, time);
            base.Update(time);
        }

        private void UpdateState(State state, GameTime time)
        {
            // Outside Spawning, the tank keeps the player's total speed.
            if (state != State.Spawning)
                SetSpeed(_playerVehicle.TotalSpeed);

            switch (state)
            {
                case State.Spawning:
                    // The camera frustum Y is multiplied by 0.01 to convert it into physics units.
                    // Shooting begins once the body's Y, minus 10% of the collision height, passes
                    // that line.
                    if (Position.Y - CollisionSize.Y*0.1f > _camera.Frustum.Y*0.01f)
                        SwithToState(State.Shooting);
                    break;
                case State.Moving:
                    float xpos = _body.Position.X;
                    // Moves toward the target at MoveSpeed per second. If this frame would pass
                    // the target, X is clamped to the target and the tank switches to Shooting.
                    float step = xpos < _targetPosition ? MoveSpeed : -MoveSpeed;
                    xpos += step*(float) time.ElapsedTime.TotalSeconds;
                    if (step > 0)
                    {
                        if (xpos > _targetPosition)
                        {
                            xpos = _targetPosition;
                            SwithToState(State.Shooting);
                        }
                    }
                    else
                    {
                        if (xpos < _targetPosition)
                        {
                            xpos = _targetPosition;
                            SwithToState(State.Shooting);
                        }
                    }
                    // Only X changes; the body keeps its Y.
                    _body.Position = new Vector2D(xpos, _body.Position.Y);
                    break;
                case State.Shooting:
                    // do nothing
                    break;
            }

            // Aiming continues while spawning and moving, but shots fire only in Shooting.
            UpdateWeapon(time);
        }

        private void SwithToState(State state)
        {
            _state = state;
            switch (state)
            {
                case State.Shooting:
                    // do nothing
                    break;
                case State.Moving:
                    int newLine = 0;
                    // Picks again until the lane differs from the current one. This requires
                    // Background.LinesCount to be at least 2, otherwise the loop never ends.
                    do
                    {
                        newLine = RandomGenerator.Next(0, Background.LinesCount);
                    } while (newLine == _line);
                    _line = newLine;
                    Background.Line line = _background.GetLine(newLine);
                    // This is the left edge that centres the tank in the lane. For Position 200,
                    // Width 150 and Size.X 100, it gives 225 scene units, so the target is 2.25
                    // physics units.
                    float lineCenter = line.Position + (line.Width - Size.X)*0.5f;
                    _targetPosition = lineCenter*0.01f;
                    break;
            }
        }

        public override void OnBulletCollide(Bullet bullet)
        {
            // Bullet hits have no effect until spawning is finished.
            if (_state != State.Spawning)
                base.OnBulletCollide(bullet);
        }
    }
}
