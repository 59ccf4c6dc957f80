/*
 * Owns the live explosions. Explode creates and places one, vibrates for gas truck and tank sizes,
 * plays a sound chosen by vehicle type and stores it with its scroll speed. Update advances and
 * scrolls each entry and destroys finished ones, and Destroy tears down all that remain. Create
 * must run first so the factory and vibrate manager are set.
 */
using System.Collections.Generic;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.Obstacles;

namespace BelviRen.Play
{
	public class ExplosionManager
	{
		class Entry
		{
			public Explosion Explosion;
			public float Speed;
			public Vector2D Position;
		}

		private readonly List<Entry> _entries = new List<Entry>();

		private NodesFactory _nodesFactory;
		private IVibrateManager _vibrateManager;

		public void Create(NodesFactory nodesFactory, IVibrateManager vibrateManager)
		{
			_nodesFactory = nodesFactory;
			_vibrateManager = vibrateManager;
		}

		public void Update(GameTime time)
		{
			var elapsed = (float) time.ElapsedTime.TotalSeconds;

			for (var i = 0; i < _entries.Count; ++i)
			{
				var entry = _entries[i];

				entry.Explosion.Update(time);

				// Speed scales by elapsed seconds and 100, so speed 2 at 0.016 s moves 3.2 units
				// along negative y.
				var speed = entry.Speed*elapsed*100;

				entry.Explosion.Move(new Vector2D(0, -speed));

				if (entry.Explosion.IsFinished)
				{
					entry.Explosion.Destroy();

					// Removes by moving the last entry into slot i and dropping the tail, which
					// avoids shifting but does not keep order.
					_entries[i] = _entries[_entries.Count - 1];
					_entries.RemoveAt(_entries.Count - 1);
				}
			}
		}

		public void Draw(GameTime time, Batcher batcher)
		{
			for (var i = 0; i < _entries.Count; ++i)
			{
				var entry = _entries[i];

				entry.Explosion.Draw(time, batcher);
			}
		}

		public Explosion Explode(Node node, Explosion.Size size, float speed, EnemyVehicle.Type type)
		{
			var explosion = new Explosion();
			explosion.Create(_nodesFactory, size);
			explosion.Explode(node);

			if (size == Explosion.Size.GusTrack || size == Explosion.Size.Tank)
			{
				// Vibrates for an eighth of the explosion duration, truncated to int: a duration
				// of 8 gives 1.
				_vibrateManager.Vibrate((int)(explosion.Duration * 0.125));
			}

			var entry = new Entry
			{
				Explosion = explosion,
				Speed = speed
			};
			
			_entries.Add(entry);

			// The sound depends on the vehicle type, not on Size.
			switch (type)
			{
				case EnemyVehicle.Type.Rival:
					GameSounds.PlayExplosionRival();
					break;
				case EnemyVehicle.Type.GasTruck:
					GameSounds.PlayGasTruckExposion();
					break;
				case EnemyVehicle.Type.ShieldedVan:
					GameSounds.PlayMoneyTruckExposion();
					break;
				default:
					GameSounds.PlayExplosion();
					break;
			}

			return explosion;
		}

		public void Destroy()
		{
			for (var i = 0; i < _entries.Count; ++i)
			{
				var entry = _entries[i];

				entry.Explosion.Destroy();
			}

			_entries.Clear();
		}
	}
}
