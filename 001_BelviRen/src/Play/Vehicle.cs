/*
 * Base for vehicles that track collision damage in a hit counter. HandleCollide lowers the counter
 * by the other vehicle's shield level, and Update counts down a short cooldown, so repeated
 * contact with the same vehicle within 0.5 seconds counts once.
 */
using Pulse;
using System;

namespace BelviRen.Play
{
    public abstract class Vehicle
    {
        public abstract float Speed { get; }

        protected bool _explode;

        public abstract int ShieldLevel { get; }

        protected int aff = 0;
        protected int _totalHits;

        public int TotalHits { get { return _totalHits; } }
        /// <summary>
        /// Hits exposes aff, which only falls, so it goes negative as damage builds.
        /// </summary>
        public int Hits { get { return aff; } }

        public abstract Vector2D Position { get; set; }
        public abstract Vector2D Size { get; }

        public virtual void Update(GameTime time)
        {
            _lastCollideTime -= (float)time.ElapsedTime.TotalSeconds;
        }

        float _lastCollideTime;
        Vehicle _lastCollideVehicle;
        protected void HandleCollide(Vehicle other, Vector2D normal)
        {
            if (_lastCollideTime <= 0 || _lastCollideVehicle != other)
            {
                int shieldLevel = other.ShieldLevel;
                // A near-vertical normal (|y| > 0.9) costs the other's shield level when it is the
                // player and double otherwise, e.g. 6 for shield 3; side contacts cost 1.
                if (System.Math.Abs(normal.Y) > 0.9f)
                {
                    if (other is PlayerVehicle)
                    {
                        aff -= shieldLevel;
                    }
                    else
                    {
                        aff -= 2 * shieldLevel;
                    }
                }
                else
                {
                    aff--;
                }
            }
            // Refreshed on every contact, even ignored ones, so sustained contact with one vehicle
            // keeps being skipped.
            _lastCollideTime = 0.5f;
            _lastCollideVehicle = other;
        }
    }
}
