/*
 * Holds up to 30 managed bullets in a fixed array and drives their update, draw and teardown. The
 * CreateBullet overloads build bullets, but a bullet is managed only once passed to AddBullet,
 * which destroys it if the array is full. Update destroys bullets that were hit or have left the
 * camera's vertical range and fills each freed slot with the last entry, so array order is not
 * kept. Create must supply the camera before Update runs.
 */
using Pulse;
using Pulse.Graphics.Batching;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play
{
    public class BulletManager
    {
        public const int MaxBullets = 30;
        public const int MaxEnemyBullets = 10;

        private NodesFactory _nodesFactory;
        private Physics _physics;

        private readonly Bullet[] _bullets = new Bullet[MaxBullets];
        private int _bulletsCount;

        private Camera _camera;

        public BulletManager()
        {
        }

        public void Create(NodesFactory nodesFactory, Physics physics, Camera camera)
        {
            _nodesFactory = nodesFactory;
            _physics = physics;
            _camera = camera;
        }

        public void Destroy()
        {
            for (int i = 0; i < _bulletsCount; i++)
            {
                Bullet bullet = _bullets[i];
                bullet.Destroy();
            }
        }

        public void Update(GameTime time)
        {
            RectangleF frustum = _camera.Frustum;

            // Frustum values are in pixels; 0.01 converts them to the units of body positions.
            float topy = frustum.Y*0.01f;
            float bottomy = (frustum.Y + frustum.Height)*0.01f;

            int i = 0;

            // i advances only when a bullet stays. A removed slot is refilled with the last
            // bullet, which is checked in the same pass; with 3 bullets and slot 0 removed, the
            // former slot 2 moves to 0 and is updated next.
            while (i < _bulletsCount)
            {
                Bullet bullet = _bullets[i];
                bullet.Update(time);

                if (bullet.IsHitted || bullet.Position.Y < topy || bullet.Position.Y > bottomy)
                {
                    bullet.Destroy();
                    _bullets[i] = _bullets[_bulletsCount - 1];
                    _bulletsCount--;
                }
                else
                {
                    i++;
                }
            }
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            for (int i = 0; i < _bulletsCount; i++)
            {
                Bullet bullet = _bullets[i];
                bullet.Draw(time, batcher);
            }
        }

        /// <summary>
        /// The caller owns the result until AddBullet; a bullet never added is not updated, drawn
        /// or destroyed by this class.
        /// </summary>
        public Bullet CreateBullet(int mainLevel, int damage)
        {
            PlayerBullet bullet = new PlayerBullet();
            bullet.Create(_nodesFactory, _physics, mainLevel, damage);

            return bullet;
        }

        public Bullet CreateBullet(EnemyBullet.Type type, int damage)
        {
            var bullet = new EnemyBullet();
            bullet.Create(_nodesFactory, _physics, type, damage);
            return bullet;
        }

        public void AddBullet(Bullet bullet)
        {
            // When the array is full, the new bullet is destroyed at once and existing bullets are
            // kept.
            if (_bulletsCount >= MaxBullets)
            {
                bullet.Destroy();
                return;
            }

            _bullets[_bulletsCount] = bullet;
            _bulletsCount++;
        }

        public void Reset()
        {
            for (int i = 0; i < _bulletsCount; ++i)
            {
                _bullets[i].Destroy();
            }

            _bulletsCount = 0;
        }
    }
}
