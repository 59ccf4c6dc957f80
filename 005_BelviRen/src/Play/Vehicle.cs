/*
 * Base for vehicles whose hit counter is reduced by collisions. Update runs down a cooldown, and
 * HandleCollide uses it to ignore repeated contact with the same vehicle.
 */
using System;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;


namespace BelviRen.Play
{
	public abstract class Vehicle
	{
		protected bool _explode;
		protected int _hits;
		protected int _totalHits;
        
		
		private Vehicle _lastCollideVehicle;
		/// <summary>
		/// Seconds before the same vehicle may damage this one again. The value goes negative
		/// between collisions.
		/// </summary>
		private float _lastCollideTime;

        protected Vehicle()
        {
			
        }

        public int TotalHits
		{
			get { return _totalHits; }
		}

		public int Hits
		{
			get { return _hits; }
		}

	    public abstract float Speed { get; }

        public abstract int ShieldLevel { get; }
        public abstract Vector2D Position { get; set; }

        public abstract Vector2D Size { get; }

		public virtual void Update(GameTime time)
		{
			_lastCollideTime -= (float)time.ElapsedTime.TotalSeconds;
		}

		/// <summary>
		/// Head-on contacts (|normal.Y| &gt; 0.9) cost the other vehicle's shield level, doubled
		/// unless the other is the player. Other contacts cost one hit. Example: a non-player with
		/// shield 2 hitting head-on removes 4 hits.
		/// </summary>
		protected void HandleCollide(Vehicle other, Vector2D normal)
		{
			if(_lastCollideTime <= 0 || _lastCollideVehicle != other)
			{
				int shieldLevel = other.ShieldLevel;
                if (Math.Abs(normal.Y) > 0.9f)
                {
                    if (other is PlayerVehicle)
                    {
						_hits = _hits - shieldLevel;
                    }
                    else
                    {
                        _hits = _hits - 2 * shieldLevel;
                    }
                }
                else
                {
                    _hits--;
                }
			}

			// The cooldown restarts on every contact, even an ignored one. Steady contact with one
			// vehicle therefore deals damage once, until 0.5 s pass with no contact.
			_lastCollideTime = 0.5f;
			_lastCollideVehicle = other;

		}
	}
}
