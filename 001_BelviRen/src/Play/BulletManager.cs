/*
 * Keeps live bullets in a fixed array with a count, then updates, draws and culls them each frame.
 * CreateBullet only builds a player or enemy bullet. The bullet is tracked once passed to
 * AddBullet, which destroys it instead when the array is full. Update drops bullets that were hit
 * or have left the camera's vertical range.
 */
using System;
using Pulse;
using Pulse.Graphics.Batching;

namespace BelviRen.Play
{
    public class BulletManager
    {
        public const int MaxBullets = 30;
        public const int MaxEnemyBullets = 10;
        private NodesFactory _nodesFactory;
        private PhysicsSystem.Physics _physics;
        private int _bulletsCount;
        private readonly Bullet[] _bullets = new Bullet[30];
        private Camera _camera;

        public void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, Camera camera)
        {
            _nodesFactory = nodesFactory;
            _physics = physics;
            _camera = camera;
        }

        public void Destroy()
        {
            // Destroys each tracked bullet but leaves the count unchanged; Reset does the same and
            // also zeroes it.
            for (int i = 0; i < _bulletsCount; i++)
            {
                var bullet = _bullets[i];
                bullet.Destroy();                
            }
        }

        public void Update(GameTime time)
        {
            var frustum = _camera.Frustum;
            // The frustum is in pixels and bullet positions in physics units, hence the 0.01
            // factor: a frustum Y of 460 with height 800 keeps bullets between 4.6 and 12.6.
            var topYEdge = frustum.Y * 0.01f;
            var bottomYEdge =  (frustum.Y + frustum.Height) * 0.01f;

            for (var i = 0; i < _bulletsCount;)
            {
                var bullet = _bullets[i];
                bullet.Update(time);
                if (bullet.IsHitted || bullet.Position.Y < topYEdge || bullet.Position.Y > bottomYEdge)
                {
                    bullet.Destroy();
                    // Swap-remove: the last bullet fills the gap and i is not advanced, so that
                    // bullet is still updated this frame; order is not kept.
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
                var bullet = _bullets[i];
                bullet.Draw(time, batcher);
            }
        }

        public Bullet CreateBullet(int mainLevel, int damage)
        {
            var result = new PlayerBullet();
            result.Create(_nodesFactory, _physics, mainLevel, damage);
            return result;
        }

        public Bullet CreateBullet(EnemyBullet.Type type, int damage)
        {
            var result = new EnemyBullet();
            result.Create(_nodesFactory, _physics, type, damage);
            return result;
        }

        public void AddBullet(Bullet bullet)
        {
            // The incoming bullet is destroyed rather than dropped, so its node and body are still
            // released.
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
	        for (int i = 0; i < _bulletsCount; i++)
	        {
                _bullets[i].Destroy();
	        }
	        _bulletsCount = 0;
	    }
    }
}
